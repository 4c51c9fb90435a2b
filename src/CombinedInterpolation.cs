/*
 * Keeps output interpolators following a max, min or sum of the inputs' target values. Start
 * subscribes to each input's TargetChanged and LengthChanged events and computes both values once.
 * Lengths are combined with the same operation, so the outputs' Length covers the range that the
 * combined target can reach.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Interpolate output interpolators to max, min, or total of input interpolators.
/// Only works with TargetValue.
/// </summary>
public class CombinedInterpolation : MonoBehaviour {
    public List<Interpolator> inputs;

    public List<Interpolator> outputs;

    public enum CombinationType
    {
        Max,
        Min,
        Total
    }

    public CombinationType combinationType;

    private delegate float CombinationDelegate(float a, float b);
    /// <summary>
    /// Indexed by the CombinationType value cast to int, so its order must match the enum order
    /// Max, Min, Total.
    /// </summary>
    private static List<CombinationDelegate> combinationDelegates;

    static CombinedInterpolation()
    {
        combinationDelegates = new List<CombinationDelegate>();
        combinationDelegates.Add(Mathf.Max);
        combinationDelegates.Add(Mathf.Min);
        combinationDelegates.Add(Total);
    }

    private static float Total(float a, float b)
    {
        return a + b;
    }

    private void Start()
    {
        foreach (Interpolator interpolator in inputs)
        {
            interpolator.TargetChanged += delegate(Interpolator i) {
                Refresh();
            };
            interpolator.LengthChanged += delegate(Interpolator i) 
            {
                RefreshLength();
            };
        }

        Refresh();
        RefreshLength();
    }

    private void RefreshLength()
    {
        // With no inputs, the outputs get Length 1.
        float length = 1;
        if (inputs.Count > 0)
        {
            length = inputs[0].Length;
        }
        for (int i = 1; i < inputs.Count; ++i)
        {
            // For Total, Lengths add in the same way as the targets; for example, Lengths 2 and 3
            // give an output Length of 5, which the summed targets can reach.
            length = combinationDelegates[(int)combinationType](length, inputs[i].Length);
        }
        foreach (Interpolator output in outputs)
        {
            output.Length = length;
        }
    }

    private void Refresh()
    {
        // With no inputs, the outputs are left untouched.
        if (inputs.Count == 0)
        {
            return;
        }

        // combine them all
        float combined = inputs[0].TargetValue;
        CombinationDelegate combination = combinationDelegates[(int)combinationType];
        for (int i = 1; i < inputs.Count; ++i)
        {
            // A null entry after the first is logged and skipped rather than stopping the
            // combination.
            if (inputs[i] == null)
            {
                Debug.LogError("Missing input for CombinedInterpolator " + this, this);
                continue;
            }
            combined = combination(combined, inputs[i].TargetValue);
        }

        // interpolate the output interpolators
        foreach (Interpolator output in outputs)
        {
            output.MoveTo(combined);
        }
    }
}
