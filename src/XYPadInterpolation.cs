/*
 * Turns a flat pad into a two-axis control for the Cursor class. While the cursor hovers or a
 * press is held, a coroutine projects the cursor ray onto the pad's local z = 0 plane each frame
 * and maps the hit to 0..1 per axis, or to a step index. It then drives the hover interpolators
 * every frame and the x and y interpolators only while pressed. The loop keeps running after the
 * cursor leaves for as long as the press is held. The step counts set the x and y interpolator
 * lengths.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class XYPadInterpolation : MonoBehaviour
{
    private bool hover;
    private bool down;
    private bool running;

    public List<Interpolator> pressInterpolators = new List<Interpolator>();
    public List<Interpolator> xInterpolators = new List<Interpolator>();
    public List<Interpolator> yInterpolators = new List<Interpolator>();
    public List<Interpolator> hoverInterpolators = new List<Interpolator>();
    public List<Interpolator> hoverXInterpolators = new List<Interpolator>();
    public List<Interpolator> hoverYInterpolators = new List<Interpolator>();

    /// <summary>
    /// A value of 1 gives continuous output in 0..1; above 1, the outputs are whole step indices
    /// from 0 to steps - 1.
    /// </summary>
    public int xSteps = 1;
    public int ySteps = 1;

    public int XSteps
    {
        set
        {
            xSteps = value;
            RefreshSize();
        }

        get
        {
            return xSteps;
        }
    }

    public int YSteps
    {
        set
        {
            ySteps = value;
            RefreshSize();
        }

        get
        {
            return ySteps;
        }
    }

    void Start()
    {
        RefreshSize();
    }

    void RefreshSize()
    {
        // Lengths are set only for more than one step, so with a single step the interpolators
        // keep their existing length for the 0..1 output.
        if (xSteps > 1)
        {
            foreach (Interpolator interpolator in xInterpolators)
                interpolator.Length = xSteps - 1;

            foreach (Interpolator interpolator in hoverXInterpolators)
                interpolator.Length = xSteps - 1;
        }

        if (ySteps > 1)
        {
            foreach (Interpolator interpolator in yInterpolators)
                interpolator.Length = ySteps - 1;

            foreach (Interpolator interpolator in hoverYInterpolators)
                interpolator.Length = ySteps - 1;
        }
    }

    void OnCursorEnter()
    {
        // Starts the coroutine only on a fresh enter. The running flag in DoUpdate also stops a
        // second loop if the cursor re-enters before the earlier loop has noticed the exit.
        if (!hover)
        {
            hover = true;
            StartCoroutine(DoUpdate());
        }
    }

    void OnCursorExit()
    {
        hover = false;
    }

    void OnCursorDown()
    {
        Cursor.LockRollover(this);
        down = true;
    }

    void OnCursorUp()
    {
        Cursor.LockRollover(null);
        down = false;
    }

    IEnumerator DoUpdate()
    {
        if (running)
            yield break;
        else
            running = true;

        Cursor.SetHoverType(Cursor.HoverType.Button);

        while (hover || down)
        {
            Ray ray = Camera.main.ScreenPointToRay(Cursor.CursorPosition);

            // worldToLocalMatrix brings the ray origin into the pad's local space.
            Matrix4x4 invTransform = transform.worldToLocalMatrix;
            Vector3 origin = invTransform.MultiplyPoint3x4(ray.origin);

            // Zeroing the translation column leaves only rotation and scale, so the ray direction
            // is transformed as a vector rather than a point.
            invTransform.SetColumn(3, new Vector4(0.0f, 0.0f, 0.0f, 1.0f));
            Vector3 direction = invTransform.MultiplyPoint3x4(ray.direction);

            float t = 0.0f;

            // t is the ray distance to the local z = 0 plane; a ray parallel to the plane keeps t
            // at 0 and uses the ray's origin.
            if (direction.z != 0.0f)
                t = -origin.z / direction.z;

            // Maps local -0.5..0.5 to 0..1, with x flipped. For example, a hit at local x = -0.25
            // gives 0.75 and a hit at local y = -0.25 gives 0.25.
            float x = Mathf.Clamp(0.5f - origin.x - t * direction.x, 0.0f, 1.0f);
            float y = Mathf.Clamp(0.5f + origin.y + t * direction.y, 0.0f, 1.0f);

            // Snaps to a step index. For example, xSteps = 4 and x = 0.6 give floor(2.4) = 2, and
            // the clamp keeps x = 1 at index 3 instead of 4.
            if (xSteps > 1)
                x = Mathf.Clamp(Mathf.Floor(xSteps * x), 0.0f, xSteps - 1);

            if (ySteps > 1)
                y = Mathf.Clamp(Mathf.Floor(ySteps * y), 0.0f, ySteps - 1);

            foreach (Interpolator interpolator in hoverInterpolators)
                interpolator.MoveTo(1.0f);

            foreach (Interpolator interpolator in hoverXInterpolators)
                interpolator.MoveTo(x);

            foreach (Interpolator interpolator in hoverYInterpolators)
                interpolator.MoveTo(y);

            // The pressed values follow the cursor only while the press is held, so they stay at
            // the last position after release.
            if (down)
            {
                foreach (Interpolator interpolator in xInterpolators)
                    interpolator.MoveTo(x);

                foreach (Interpolator interpolator in yInterpolators)
                    interpolator.MoveTo(y);
            }

            foreach (Interpolator interpolator in pressInterpolators)
                interpolator.MoveTo(down ? 1 : 0);

            yield return null;
        }

        // After the loop ends, the hover and press outputs return to 0 and running is cleared so
        // the next enter can start a new loop. The x and y values stay where they were.
        Cursor.SetHoverType(Cursor.HoverType.Normal);

        foreach (Interpolator interpolator in hoverInterpolators)
            interpolator.MoveTo(0.0f);

        foreach (Interpolator interpolator in pressInterpolators)
            interpolator.MoveTo(0.0f);

        running = false;

        yield break;
    }
}
