/*
 * Drives interpolators from the main camera's distance to this object. A coroutine started in
 * Start idles while the camera is out of range. Inside range it moves every interpolator each
 * frame to a smoothed 0–1 closeness value, and on leaving range it sends them all to 0.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class CameraApproachInterpolator : MonoBehaviour {
    public List<Interpolator> interpolators;

    public float innerDistance = 10f;

    public float outerDistance = 20f;

    private void Start()
    {
        StartCoroutine(UpdateLook());
    }

    private bool InWatchRangeOfPlayer()
    {
        // Squared lengths avoid a square root; the margin of 5 keeps tracking a little past
        // outerDistance, where the value has already reached 0.
        return (Camera.main.transform.position - transform.position).sqrMagnitude < (outerDistance + 5) * (outerDistance + 5);
    }

    private IEnumerator UpdateLook()
    {
        while (true)
        {
            while (!InWatchRangeOfPlayer())
            {
                // Polls every 0.1 to 0.2 seconds rather than every frame while the camera is far.
                yield return new WaitForSeconds(0.1f + UnityEngine.Random.value * 0.1f);
            }

            while (InWatchRangeOfPlayer())
            {
                float distance = (Camera.main.transform.position - transform.position).magnitude;
                // With outer 20 and inner 10, a distance of 15 gives 0.5, which SmoothStep maps to
                // 0.5; a distance of 25 gives -0.5, and SmoothStep clamps that to 0.
                float value = Mathf.SmoothStep(0, 1, (outerDistance - distance) / (outerDistance - innerDistance));
                foreach (Interpolator interpolator in interpolators)
                {
                    interpolator.MoveTo(value);
                }

                yield return null;
            }

            // Ensures the outputs settle at 0 even if the last in-range frame left them above it.
            foreach (Interpolator interpolator in interpolators)
            {
                interpolator.MoveTo(0);
            }

            yield return new WaitForSeconds(UnityEngine.Random.value * 0.2f);
        }
    }

    private void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.gray;
        Gizmos.DrawWireSphere(transform.position, innerDistance);
        Gizmos.color = Color.white;
        Gizmos.DrawWireSphere(transform.position, outerDistance);
    }
}
