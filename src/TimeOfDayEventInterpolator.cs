using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Moves its interpolators to 1 at a time of DayNightCycle's day and back to 0 away from it,
/// fading linearly over fadeTime before and after. All times are fractions of the day, as
/// DayNightCycle.CurrentTime.
/// </summary>
public class TimeOfDayEventInterpolator : MonoBehaviour {
	public List<Interpolator> interpolators;
	public float time;
	public float fadeTime;
	public float randomTimeAmount;

	float eventTime;

	/// <summary>
	/// Each instance draws its own offset, so events set for one time spread over
	/// +-randomTimeAmount.
	/// </summary>
	void Start () {
		this.eventTime = this.time + (Random.value * 2 - 1) * this.randomTimeAmount;
	}

	void Update () {
		// Distance around the day's circle, so an event near midnight fades across the wrap.
		float distance = Mathf.Abs (Mathf.Repeat (DayNightCycle.CurrentTime - this.eventTime + 0.5f, 1) - 0.5f);
		float value = Mathf.Clamp01 (1 - distance / this.fadeTime);
		foreach (Interpolator interpolator in this.interpolators) {
			interpolator.MoveTo (value);
		}
	}
}
