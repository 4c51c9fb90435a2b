/*
 * Copies Hud.Opacity into the alpha of this renderer's material after each frame's updates.
 */
using UnityEngine;

public class FadeWithHud : MonoBehaviour
{
    void LateUpdate()
    {
        var color = renderer.material.color;
        color.a = Hud.Opacity;
        renderer.material.color = color;
    }
}
