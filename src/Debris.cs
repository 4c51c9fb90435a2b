/*
 * Pushes debris off with a random impulse while ignoring the player's collider, then destroys it
 * once timeToLive drops below zero.
 */
using UnityEngine;

public class Debris : MonoBehaviour
{
    public float timeToLive = 5.0f;

    void Start()
    {
        Physics.IgnoreCollision(collider, Player.Get().collider);
        rigidbody.AddForce(Random.insideUnitSphere, ForceMode.Impulse);
    }

    void Update()
    {
        timeToLive -= Time.deltaTime;

        Color color = renderer.material.color;
        // Alpha stays at 1 until the last second of life, then falls linearly with timeToLive.
        color.a = Mathf.Min(1.0f, timeToLive);
        renderer.material.color = color;

        if (timeToLive < 0.0f)
            Destroy(gameObject);
    }
}
