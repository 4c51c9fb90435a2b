/*
 * Turns the object about the vertical axis toward the player, but only when a camera is about to
 * render it.
 */
using UnityEngine;

public class RendererFacePlayerWhenVisible : MonoBehaviour
{
    void OnWillRenderObject()
    {
        Vector3 direction = Player.Get().transform.position - transform.position;
        direction.y = 0;

        if (direction != Vector3.zero)
            transform.rotation = Quaternion.LookRotation(direction);
    }
}
