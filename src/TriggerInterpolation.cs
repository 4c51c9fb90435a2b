/*
 * Counts the objects inside a trigger and moves each interpolator to that count, capped at
 * maxObjectCount. Start sets each interpolator's length to that cap, so the interpolators run from
 * 0 when the trigger is empty to their end at the cap.
 */
using UnityEngine;
using System.Collections.Generic;

public class TriggerInterpolation : MonoBehaviour
{
    private int objectCount = 0;

    public List<Interpolator> interpolators;

    public int maxObjectCount = 1;

    void Start()
    {
        if (interpolators.Count == 0)
            Debug.LogWarning("No target interpolation state", this);

        foreach (Interpolator interpolator in interpolators)
            interpolator.Length = maxObjectCount;
    }

    void OnTriggerEnter()
    {
        objectCount++;

        foreach (Interpolator interpolator in interpolators)
            interpolator.MoveTo(Mathf.Min(maxObjectCount, objectCount));
    }

    void OnTriggerExit()
    {
        objectCount--;

        foreach (Interpolator interpolator in interpolators)
            interpolator.MoveTo(Mathf.Min(maxObjectCount, objectCount));
    }
}
