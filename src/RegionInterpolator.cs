/*
 * Each frame, passes the weather weight of the configured region index to MoveTo on every listed
 * interpolator.
 */
using System.Collections.Generic;
using UnityEngine;

public class RegionInterpolator : MonoBehaviour
{
    public List<Interpolator> interpolators;
    public int region;

    private void Update()
    {
        float regionWeight = Weather.GetRegionWeight(region);
        foreach (Interpolator interpolator in interpolators)
        {
            interpolator.MoveTo(regionWeight);
        }
    }

}
