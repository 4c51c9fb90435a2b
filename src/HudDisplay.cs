/*
 * At Start, scales the HUD quad from its local depth and the main camera's field of view, with
 * width set by the screen aspect ratio.
 */
using UnityEngine;

public class HudDisplay : MonoBehaviour
{
    void Start()
    {
        var scale = transform.localScale;
        scale.z = transform.localPosition.z * Mathf.Tan(Mathf.Deg2Rad * Camera.main.fieldOfView * 0.5f) / 5f;
        scale.x = (float)Screen.width / Screen.height * scale.z;
        transform.localScale = scale;
    }
}
