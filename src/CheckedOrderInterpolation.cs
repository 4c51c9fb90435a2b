using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// If the input interpolators are set to full in the correct order, successInterpolators full, otherwise they're reset.
/// </summary>
public class CheckedOrderInterpolation : MonoBehaviour {
    public List<Interpolator> inputs;

    public List<Interpolator> successInterpolators;

    private int next = 0;

    private bool correctSoFar = true;

    private void Start()
    {
        // Any input reaching Value 1 counts as the next step in the sequence; after inputs.Count
        // completions the whole order is judged at once.
        foreach (Interpolator input in inputs)
        {
            // eh easier than multiple event handlers 
            input.Stopped += delegate(Interpolator i)
            {
                // watch for completion
                if (i.Value == 1)
                {
                    // check if it's correct
                    if (inputs.IndexOf(i) != next)
                    {
                        // A wrong input is not rejected at once; the sequence carries on until
                        // every step has been used, and only then resets.
                        correctSoFar = false;
                    }
                    // next statue
                    ++next;
                    // if we're done
                    if (next == inputs.Count)
                    {
                        if (correctSoFar)
                        {
                            // laurel time
                            foreach (Interpolator o in successInterpolators)
                            {
                                o.MoveTo(1);
                            }
                        }
                        else
                        {
                            // FAILURE
                            next = 0;
                            // Resetting sends every input back to 0; these moves stop at Value 0
                            // and so are not counted as steps.
                            correctSoFar = true;
                            foreach (Interpolator s in inputs)
                            {
                                s.MoveTo(0);
                            }
                        }
                    }
                }
            };
        }
    }
}
