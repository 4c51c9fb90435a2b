/*
 * Destroys its own GameObject as soon as the object starts.
 */
using UnityEngine;

public class DestroyOnLoad : MonoBehaviour
{
    void Start()
    {
        Destroy(gameObject);
    }
}
