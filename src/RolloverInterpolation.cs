using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// If the cursor is over the crosshair or this gameobject, the interpolators move to Value 1, and when it leaves, they return to Value 0.
/// </summary>
public class RolloverInterpolation : MonoBehaviour
{
    public List<Interpolator> interpolators;

    public bool onCrosshair = false;
    public bool onCursor = true;

    private void Awake()
    {
        // Only checks that the list is not empty; both crosshair and cursor events are filtered by
        // their flags.
        Assert.Condition(interpolators.Count > 0, "No target interpolation state");
    }

    private void OnCrosshairEnter()
    {
        OnEnter(true);
    }

    private void OnCrosshairExit()
    {
        OnExit(true);
    }

    private void OnCursorEnter()
    {
        OnEnter(false);
    }
    private void OnCursorExit()
    {
        OnExit(false);
    }

    private void OnEnter(bool isCrosshair)
    {
        if (isCrosshair && onCrosshair || !isCrosshair && onCursor)
        {
            foreach (Interpolator i in interpolators)
            {
                i.MoveTo(1);
            }
        }
    }

    private void OnExit(bool isCrosshair)
    {
        if (isCrosshair && onCrosshair || !isCrosshair && onCursor)
        {
            foreach (Interpolator i in interpolators)
            {
                i.MoveTo(0);
            }
        }
    }
}
