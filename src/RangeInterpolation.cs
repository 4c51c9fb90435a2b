using UnityEngine;

/// <summary>
/// Interpolate between 0 and 1 based on whether an input interpolator is in between two values.
/// </summary>
public class RangeInterpolation : MonoBehaviour {
    public Interpolator input;
    public Interpolator inRange; // set to 1 when input is in range

    public float min = float.NegativeInfinity;
    public float max = float.PositiveInfinity;

    private void Start()
    {
        input.ValueChanged += delegate(Interpolator unused)
        {
            Refresh();
        };

        Refresh();
    }

    private void Refresh()
    {
        // Uses the eased Value, so the output follows the input's current position rather than its
        // target; both bounds are inclusive.
        inRange.MoveTo((input.Value >= min && input.Value <= max) ? 1 : 0);
    }
}
