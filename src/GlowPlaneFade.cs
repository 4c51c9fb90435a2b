/*
 * Fades a glow plane by the main camera's offset from it. The offset along the plane's up axis
 * counts fully; offsets along right and forward subtract a sixth each. The result maps to a 0..1
 * scale, which ScaleColor turns into colour and alpha. Awake captures the starting colour once.
 */
using UnityEngine;

public class GlowPlaneFade : MonoBehaviour
{
    private Color initialColor;
    private bool fadeAlpha;

    void Awake()
    {
        initialColor = renderer.material.color;
        Debug.LogWarning("using old glow plane script, attach the glow plane shader and remove this script", this);
    }

    void Update()
    {
        Vector3 vectorFromCamera = Camera.main.transform.position - transform.position;

        float distance =
            Mathf.Abs(Vector3.Dot(transform.up,      vectorFromCamera)) -
            Mathf.Abs(Vector3.Dot(transform.right,   vectorFromCamera))/6 -
            Mathf.Abs(Vector3.Dot(transform.forward, vectorFromCamera))/6;

        // The scale is 0 at a distance of 2 or less and reaches 1 at 32. For example, a distance
        // of 17 gives 0.5.
        float scale = Mathf.Clamp((distance - 2.0f)/30.0f, 0, 1);

        renderer.material.color = ScaleColor(initialColor, scale);
    }

    Color ScaleColor(Color color, float scale)
    {
        const float maxAlpha = 0.5f;
        float alpha = 0.125f;

        // RGB is divided by the base alpha of 0.125, so that RGB times alpha equals colour × scale
        // × original alpha.
        float r = color.r * scale * color.a / alpha;
        float g = color.g * scale * color.a / alpha;
        float b = color.b * scale * color.a / alpha;

        float maxColor = Mathf.Max(r, Mathf.Max(g, b));

        // When any channel exceeds 0.5, alpha rises and RGB shrinks by the same ratio, which keeps
        // RGB times alpha unchanged. For example, a maximum channel of 1.0 gives alpha 0.25 and
        // halves RGB.
        if (maxColor > maxAlpha)
        {
            float oldAlpha = alpha;
            alpha = Mathf.Min(1.0f, alpha * maxColor * 2.0f);
            float scaleChange = oldAlpha / alpha;

            r *= scaleChange;
            g *= scaleChange;
            b *= scaleChange;
        }

        return new Color(r, g, b, alpha);
    }
}
