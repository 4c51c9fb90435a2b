/*
 * Links a continuous source with a 0–1 range to stepped targets ranging from 0 to steps-1, in both
 * directions. Source value changes move targets to the rounded step. When sourceChanging's target
 * drops to 0, the source snaps to its nearest step, and target changes while sourceChanging is at
 * 0 push back into the source.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Rounds the source interpolator to the nearest multiple of the steps and copies that to all targets.
/// </summary>
public class SnappedInterpolation : MonoBehaviour
{
    public Interpolator source;

    public Interpolator sourceChanging;

    public List<Interpolator> targets;

    public bool forceAtStart;

    public int steps = 2;

    private void Start()
    {
        source.ValueChanged += delegate(Interpolator unused)
        {
            UpdateValue();
        };
        sourceChanging.TargetChanged += delegate(Interpolator unused)
        {
            if (sourceChanging.TargetValue == 0)
            {
                SnapSource();
            }
        };

        foreach (Interpolator target in targets)
        {
            target.Length = steps - 1;
            target.TargetChanged += delegate(Interpolator i)
            {
                if (sourceChanging.Value == 0)
                {
                    source.MoveTo(i.RawTargetValue / (steps - 1));
                }
            };
        }

        if (forceAtStart)
        {
            UpdateValue();
        }
    }

    private float GetSnappedValue()
    {
        // With steps 3, a source target of 0.6 gives 1.2, which rounds to 1; SnapSource then moves
        // the source to 1 / 2 = 0.5.
        return Mathf.Round(source.RawTargetValue * (steps - 1));
    }

    private void UpdateValue()
    {
        foreach (Interpolator target in targets)
        {
            target.MoveTo(GetSnappedValue());
        }
    }

    private void SnapSource()
    {
        source.MoveTo(GetSnappedValue() / (steps - 1));
    }
}
