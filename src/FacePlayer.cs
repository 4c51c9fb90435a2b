/*
 * Each LateUpdate turns the object about the vertical axis toward the player; nothing changes when
 * the player is straight above or below.
 */
using UnityEngine;

public class FacePlayer : MonoBehaviour
{
    void LateUpdate()
    {
        Vector3 direction = Player.Get().transform.position - transform.position;
        direction.y = 0;

        if (direction != Vector3.zero)
            transform.rotation = Quaternion.LookRotation(direction);
    }
}
