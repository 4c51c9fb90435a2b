/*
 * Advances interpolators by one whole step on each click from the crosshair and/or the cursor.
 * Crosshair and cursor messages funnel into OnEnter, OnExit and OnDown, which act only for the
 * sources that are enabled. Start sizes each interpolator's Length from steps. RefreshCursor sets
 * the cursor shape and hover interpolators from whether the pointer is over the object and whether
 * a click could still change anything.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Move the interpolator when clicked. Remember to update Cursor.HoverType for interpolators, too, if ClickInterpolation can be disabled.
/// </summary>
public class ClickInterpolation : MonoBehaviour
{
    public List<Interpolator> interpolators;

    public List<Interpolator> hoverInterpolators;

    public bool onCrosshair = true;

    public bool onCursor;
    /// <summary>
    /// Set only by an enabled pointer source, so hovering with a disabled source never shows the
    /// button cursor.
    /// </summary>
    private bool cursorOver;

    // how many steps between 0 and maximum. if 0, takes from the maximum interpolator
    public int steps = 2;

    /// <summary>
    /// When false, a click that would bring a value back to 0 is ignored instead.
    /// </summary>
    public bool loop = true;

    private void Start()
    {
        Assert.Condition(interpolators.Count > 0, "No target interpolation state");
        Assert.Condition(steps == 0 || steps > 1, "CrosshairClickInterpolation.steps should be 0 or >=2");

        if (steps > 0)
        {
            foreach (Interpolator i in interpolators)
            {
                // Keeps the cursor shape current when a target is changed from elsewhere; this is
                // wired only when steps is above 0.
                i.TargetChanged += delegate(Interpolator _)
                {
                    RefreshCursor();
                };

                // A wrapping Interpolator reports Value as current modulo Length, so steps 3 gives
                // Length 3 and values 0, 1, 2 with 3 reading as 0; a non-wrapping one needs Length
                // 2 to hold 0, 1, 2.
                if (i.wrap)
                {
                    // allow N steps, but only N-1 targets (steps are zero-based & inclusive on both ends!)
                    i.Length = steps;
                }
                else
                {
                    i.Length = (steps - 1);
                }
            }
        }
        // Find maximum value from interpolators and apply to all
        else
        {
            // With steps 0, every interpolator takes the largest existing Length; for example,
            // Lengths 2 and 4 both become 4.
            float maximumValue = 0;
            foreach (Interpolator i in interpolators)
            {
                maximumValue = Mathf.Max(maximumValue, i.Length);
            }

            foreach (Interpolator i in interpolators)
            {
                i.Length = maximumValue;
            }
        }
    }

    private void OnCrosshairEnter()
    {
        OnEnter(true);
    }

    private void OnCrosshairExit()
    {
        OnExit(true);
    }

    private void OnCrosshairDown()
    {
        OnDown(true);
    }

    private void OnCursorEnter()
    {
        OnEnter(false);
    }
    private void OnCursorExit()
    {
        OnExit(false);
    }
    private void OnCursorDown()
    {
        OnDown(false);
    }

    private void OnEnter(bool isCrosshair)
    {
        if (isCrosshair && onCrosshair || !isCrosshair && onCursor)
        {
            cursorOver = true;
            RefreshCursor();
        }
    }

    private void OnExit(bool isCrosshair)
    {
        if (isCrosshair && onCrosshair || !isCrosshair && onCursor)
        {
            cursorOver = false;
            RefreshCursor();
        }
    }

    private void OnDown(bool isCrosshair)
    {
        if (isCrosshair && onCrosshair || !isCrosshair && onCursor)
        {
            foreach (Interpolator i in interpolators)
            {
                // Truncates the raw target and adds one step; for wrapping interpolators the raw
                // value keeps climbing while Value reads it modulo Length.
                int value = (int)(i.RawTargetValue + 1);
                if (!i.wrap)
                {
                    // For a non-wrapping Length of 2, a target of 2 becomes 3 % 3 = 0, so the
                    // value cycles back to the start.
                    value %= (int)i.Length + 1;
                }
                // don't step back to the start unless looping
                if (value > 0 || loop)
                {
                    i.MoveTo(value);
                }
            }
            // A click can reach the last step, after which CanClick may become false.
            RefreshCursor();
        }
    }

    private void RefreshCursor()
    {
        // don't flicker when we're over the corner of the crosshair
        if (cursorOver && CanClick())
        {
            Cursor.SetHoverType(Cursor.HoverType.Button);
            foreach (Interpolator i in hoverInterpolators)
            {
                i.MoveTo(1);
            }
        }
        else
        {
            Cursor.SetHoverType(Cursor.HoverType.Normal);
            foreach (Interpolator i in hoverInterpolators)
            {
                i.MoveTo(0);
            }
        }
    }

    private bool CanClick()
    {
        foreach (Interpolator i in interpolators)
        {
            // A click is possible if any interpolator can loop (not oneShot and loop set), wraps,
            // or still has a target below its Length.
            if (!i.oneShot && loop || (i.wrap || i.TargetValue < i.Length))
            {
                return true;
            }
        }
        return false;
    }
}
