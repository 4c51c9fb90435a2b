using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Check distance to the main camera and interpolate based on that.
/// </summary>
public class CameraInRangeInterpolator : MonoBehaviour
{
    // Remember all of these so we can refresh when the player teleports.
    static private HashSet<CameraInRangeInterpolator> allInstances = new HashSet<CameraInRangeInterpolator>();

    /// <summary>
    /// Restarts polling on every live instance, so ranges are checked again right away after the
    /// camera jumps.
    /// </summary>
    public static void RefreshAll()
    {
        foreach (CameraInRangeInterpolator c in allInstances)
        {
            c.ForceRefresh();
        }
    }
    
    private void ForceRefresh()
    {
        // Stops the running poll loop first, so only one UpdateLook runs per instance.
        StopAllCoroutines();
        StartCoroutine(UpdateLook());
    }

    public List<Interpolator> interpolators; // 0 far, 1 near

    public float distance = 300.0f;

    private bool inRange = false;

    private void Awake()
    {
        allInstances.Add(this);
    }

    private void OnDestroy()
    {
        allInstances.Remove(this);
    }

    private void Start()
    {
        // only refresh if player is actually in the zone, players initialized
        if (Player.Get().IsPlayerPositionInitialized)
        {
            ForceRefresh();
        }
    }

    private IEnumerator UpdateLook()
    {
        while (true)
        {
            // Hysteresis: once in range, the object must move 5 units further out before it counts
            // as out of range, so it does not flicker at the edge.
            float threshold = distance + (inRange ? 5 : 0);
            Vector3 offset = (Camera.main.transform.position - transform.position);
            bool newInRange = offset.sqrMagnitude <= threshold * threshold;
            if (newInRange != inRange)
            {
                inRange = newInRange;
                foreach (Interpolator i in interpolators)
                {
                    // Only a change of state issues MoveTo, so the outputs are binary, either 0 or
                    // 1.
                    i.MoveTo(inRange ? 1 : 0);
                }
            }

            // When vengeful is placed, player position initializes and everything sends a message, but this check fails so everything stays fully far away. We need to
            // re-run this to fix them. But checking should be pretty infrequent when you're not even near the target, so just retry every so often.
            if (!inRange)
            {
                // wait longer if far away. 82 is approximate but minimum player speed.
                float timeToWait = offset.magnitude / Player.MaxSpeed;
                if (timeToWait < 0.2f)
                {
                    timeToWait = 0.2f;
                }
                // The wait is scaled to between 50% and 100% of timeToWait, e.g. 600 units away
                // gives about 3.7–7.3 s and anything under 16.4 units gives 0.1–0.2 s.
                yield return new WaitForSeconds(((UnityEngine.Random.value + 1f) / 2f) * timeToWait);
            }
            else
            {
                yield return new WaitForSeconds(0.1f + UnityEngine.Random.value * 0.1f);
            }
        }
    }

    private void OnDrawGizmosSelected()
    {
        Gizmos.DrawWireSphere(transform.position, distance);
    }
}
