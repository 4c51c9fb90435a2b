/*
 * Each frame, moves every listed interpolator toward the current day-cycle phase, from 0 to 1.
 */
using System.Collections.Generic;
using UnityEngine;

public class TimeOfDayInterpolator : MonoBehaviour {

	public List<Interpolator> interpolators;

	void Update () {
        foreach (Interpolator interpolator in interpolators)
        {
            interpolator.MoveTo(DayNightCycle.CurrentTime);
        }
	}
}
