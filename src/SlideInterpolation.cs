/*
 * Lets the user drag to set interpolators. A press on an enabled source starts the Slide
 * coroutine, which hides the cursor and accumulates cursor motion along one axis while the button
 * is held. Once the motion passes a threshold, it is turned into stepped values applied to every
 * interpolator, with leftover fractions carried between frames. Other interpolator lists signal
 * hovering, active sliding and an early release. Start sizes the Lengths and aligns all
 * interpolators to the first one.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Slide the cursor to move the interpolators.
/// </summary>
public class SlideInterpolation : MonoBehaviour
{
    public enum Direction
    {
        Horizontal,
        Vertical,
    }

    public List<Interpolator> interpolators;

    public List<Interpolator> hoverInterpolators;

    public List<Interpolator> isSlidingInterpolators;

    public List<Interpolator> releaseEarlyInterpolators;

    public bool onCrosshair = true;

    public bool onCursor;

    /// <summary>
    /// Converts cursor motion into value units; at 0.005, 200 units of motion move the value by
    /// one.
    /// </summary>
    public float sensitivity = 0.005f;

    public Direction direction;

    public int steps; // wanted number of steps

    /// <summary>
    /// Accumulated motion needed before sliding takes effect; releasing before reaching it counts
    /// as an early release.
    /// </summary>
    public float slideThreshold;

    public bool resetOnSlide;

    public float resetValue;

    private bool hover;

    /// <summary>
    /// Keeps the hover outputs at 1 throughout a drag, even after the pointer leaves the object.
    /// </summary>
    private bool down;

    private void Start()
    {
        Assert.Condition(steps >= 0, "SlideInterpolation.steps should be >= 0");
        Assert.Condition(interpolators.Count > 0, "No interpolators given");

        if (steps > 0)
        {
            foreach (Interpolator interpolator in interpolators)
            {
                int stepsToUse = steps;
                // With steps 4, a non-wrapping interpolator gets Length 3 (values 0 to 3) and a
                // wrapping one gets Length 4; steps 1 stays at Length 1.
                if (steps > 1 && !interpolator.wrap)
                {
                    --stepsToUse;
                }

                interpolator.Length = stepsToUse;
            }
        }
        else
        {
            // if 0, calculate maximum from interpolators 
            int detectedSteps = CalculateStepCount();
            foreach (Interpolator interpolator in interpolators)
            {
                // CalculateStepCount returns the largest Length plus one, so for example Lengths 2
                // and 5 give 6 steps and both become Length 5.
                interpolator.Length = detectedSteps - 1;
            }
        }

        for (int i = 1; i < interpolators.Count; ++i)
        {
            // Slide reads only interpolators[0], so the others start at the same target.
            interpolators[i].WarpTo(interpolators[0].TargetValue);
        }
    }

    private void OnCursorEnter()
    {
        if (onCursor)
        {
            OnEnter();
        }
    }

    private void OnCursorExit()
    {
        if (onCursor)
        {
            OnExit();
        }
    }

    private void OnCursorDown()
    {
        if (onCursor)
        {
            OnDown();
        }
    }

    private void OnCrosshairEnter()
    {
        if (onCrosshair)
        {
            OnEnter();
        }
    }

    private void OnCrosshairExit()
    {
        if (onCrosshair)
        {
            OnExit();
        }
    }

    private void OnCrosshairDown()
    {
        if (onCrosshair)
        {
            OnDown();
        }
    }

    private void OnEnter()
    {
        hover = true;
        if (direction == Direction.Horizontal)
        {
            Cursor.SetHoverType(Cursor.HoverType.DragHorizontal);
        }
        else
        {
            Cursor.SetHoverType(Cursor.HoverType.DragVertical);
        }

        UpdateHoverInterpolators();
    }

    private void OnExit()
    {
        hover = false;
        Cursor.SetHoverType(Cursor.HoverType.Normal);
        UpdateHoverInterpolators();
    }

    private void OnDown()
    {
        StartCoroutine(Slide());
    }

    private int CalculateStepCount()
    {
        int detectedSteps = steps;
        if (detectedSteps == 0)
        {
            // non-extension wraparound interpolators will allow N steps but have max value N-1, so count one more in that case
            foreach (Interpolator interpolator in interpolators)
            {
                // Returns steps unchanged whenever steps is above 0.
                detectedSteps = (int)Mathf.Max(detectedSteps, interpolator.Length + 1);
            }
        }
        return detectedSteps;
    }

    private void UpdateHoverInterpolators()
    {
        foreach (Interpolator interpolator in hoverInterpolators)
        {
            interpolator.MoveTo(hover || down ? 1 : 0);
        }
    }

    private IEnumerator Slide()
    {
        down = true;

        UpdateHoverInterpolators();

        // Saved so the cursor mode in use before the drag is restored on release.
        Cursor.CursorMode oldCursorMode = Cursor.GetCursorMode();
        Cursor.SetCursorMode(Cursor.CursorMode.Hidden);

        bool thresholdPassed = false;
        float sliding = 0;

        float currentOffset = 0;
        // The body runs at least once, so even a release in the same frame passes through a full
        // update.
        do
        {
            if (direction == Direction.Horizontal)
            {
                sliding += InputManager.GetCursorAxes(true, true).x;
            }
            else
            {
                sliding += InputManager.GetCursorAxes(true, true).y;
            }

            if (!thresholdPassed && Mathf.Abs(sliding) >= slideThreshold)
            {
                // reset once sliding starts
                if (resetOnSlide)
                {
                    foreach (Interpolator i in interpolators)
                    {
                        i.MoveTo(resetValue);
                    }
                }
                thresholdPassed = true;
                foreach (Interpolator interpolator in isSlidingInterpolators)
                {
                    interpolator.MoveTo(1);
                }
            }

            if (thresholdPassed)
            {
                int detectedSteps = CalculateStepCount();

                // sliding is reset after being added, so each frame contributes only its new
                // motion.
                currentOffset += sliding * sensitivity;
                sliding = 0;
                // Starts from the first interpolator's raw target, so for wrapping interpolators
                // the value can climb past Length and wrap.
                float currentValue = interpolators[0].RawTargetValue + currentOffset;
                if (!interpolators[0].wrap)
                {
                    // With 4 detected steps the value is clamped to 0 through 3; a single step
                    // still allows the range 0 to 1.
                    currentValue = Mathf.Clamp(currentValue, 0, Mathf.Max(1, detectedSteps - 1));
                }

                float appliedValue = currentValue;
                // round to nearest step
                if (detectedSteps > 1)
                {
                    // For example, a target of 1 with an offset of 0.6 gives 1.6, which is applied
                    // as 2 while -0.4 is carried forward.
                    appliedValue = Mathf.RoundToInt(currentValue);
                }
                foreach (Interpolator interpolator in interpolators)
                {
                    interpolator.MoveTo(appliedValue);
                }

                // Carrying the rounding remainder lets small movements add up across frames
                // instead of being lost.
                currentOffset = currentValue - appliedValue;
            }

            yield return null;
        }
        while (InputManager.GetButton());

        if (thresholdPassed)
        {
            foreach (Interpolator interpolator in isSlidingInterpolators)
            {
                interpolator.MoveTo(0);
            }
        }
        else
        {
            // These interpolators are moved to 1 here and are not moved back to 0 by this
            // component.
            foreach (Interpolator interpolator in releaseEarlyInterpolators)
            {
                interpolator.MoveTo(1);
            }
        }
        Cursor.SetCursorMode(oldCursorMode);

        down = false;
        UpdateHoverInterpolators();
    }
}
