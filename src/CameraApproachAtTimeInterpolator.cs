/*
 * Turns two signals into one 0–1 output that is high only when both the camera is close and a
 * time-of-day condition holds. Start adds two internal Interpolator components, each driven by its
 * own added controller that is configured from this component's fields. One handler is subscribed
 * to both ValueChanged events and moves every output interpolator to the combined value. The
 * fields are copied once in Start, so later edits to them do not reach the controllers.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Interpolate between 0 and 1 based on the camera's distance to this and the time of day.
/// </summary>
public class CameraApproachAtTimeInterpolator : MonoBehaviour
{
    public List<Interpolator> interpolators;

    public float time;

    public float randomTimeAmount = 0.0f;

    public float innerDistance = 10.0f;

    public float outerDistance = 20.0f;

    public float fadeTime = 1.0f;

    private void Start()
    {
        Interpolator distanceInterpolator = gameObject.AddComponent<Interpolator>();
        distanceInterpolator.time = 0;

        CameraApproachInterpolator distanceController = gameObject.AddComponent<CameraApproachInterpolator>();
        distanceController.interpolators = new List<Interpolator>();
        distanceController.interpolators.Add(distanceInterpolator);
        // Only copies of the radii are passed on; changing innerDistance or outerDistance after
        // Start affects only the gizmos drawn here.
        distanceController.innerDistance = innerDistance;
        distanceController.outerDistance = outerDistance;

        Interpolator timeInterpolator = gameObject.AddComponent<Interpolator>();
        timeInterpolator.time = 0;

        TimeOfDayEventInterpolator timeController = gameObject.AddComponent<TimeOfDayEventInterpolator>();
        timeController.interpolators = new List<Interpolator>();
        timeController.interpolators.Add(timeInterpolator);
        timeController.time = time;
        timeController.fadeTime = fadeTime;
        timeController.randomTimeAmount = randomTimeAmount;

        // One handler serves both sources, so a change in either one recomputes the output from
        // the current values of both.
        Interpolator.InterpolationEventHandler updateOutputs = delegate(Interpolator a)
        {
            // Acts as a soft AND: for example, distance 1 and time 0.6 give 0.6, while distance
            // 0.5 and time 0.4 give -0.1, which clamps to 0.
            float value = Mathf.Clamp01(distanceInterpolator.Value + timeInterpolator.Value - 1);
            foreach (Interpolator i in interpolators)
            {
                i.MoveTo(value);
            }
        };
        distanceInterpolator.ValueChanged += updateOutputs;
        timeInterpolator.ValueChanged += updateOutputs;
    }

    private void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.gray;
        Gizmos.DrawWireSphere(transform.position, innerDistance);
        Gizmos.color = Color.white;
        Gizmos.DrawWireSphere(transform.position, outerDistance);
    }
}
