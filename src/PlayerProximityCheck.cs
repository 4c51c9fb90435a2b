using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Track whether the player is close to this. Has hysteresis (different inner and outer radii).
/// </summary>
public class PlayerProximityCheck : MonoBehaviour
{
    public float innerRadius = 10.0f;

    public float outerRadius = 11.0f;

    public delegate void InRangeChangedHandler(PlayerProximityCheck ppc);

    public event InRangeChangedHandler InRangeChanged;
    public event InRangeChangedHandler EnteredRange;
    public event InRangeChangedHandler LeftRange;

    private bool inRange = false;

    // Remember all of these so we can refresh when the player teleports.
    static private HashSet<PlayerProximityCheck> allInstances = new HashSet<PlayerProximityCheck>();

    public static void RefreshAll()
    {
        foreach (PlayerProximityCheck p in allInstances)
        {
            p.ForceRefresh();
        }
    }


    public bool InRange
    {
        get { return inRange; }
        private set
        {
            inRange = value;
            if (InRangeChanged != null)
            {
                InRangeChanged(this);
            }
            if (inRange && EnteredRange != null)
            {
                EnteredRange(this);
            }
            if (!inRange && LeftRange != null)
            {
                LeftRange(this);
            }
        }
    }

    private void ForceRefresh()
    {
        StopAllCoroutines();
        StartCoroutine(ProximityCheck());
    }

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

    private IEnumerator ProximityCheck()
    {
        while (true)
        {
            Assert.Condition(outerRadius >= innerRadius);
            // Hysteresis: entering needs innerRadius, leaving needs outerRadius, so outerRadius
            // must be at least innerRadius.
            float threshold = InRange ? outerRadius : innerRadius;
            Vector3 offset = (Player.Get().transform.position - transform.position);
            // An outerRadius of 0 means always in range.
            bool newInRange = (outerRadius == 0.0f || offset.sqrMagnitude <= threshold * threshold);
            // The InRange setter raises events, so it is assigned only on an actual change.
            if (InRange != newInRange)
            {
                InRange = newInRange;
            }

            // When vengeful is placed, player position initializes and everything sends a message, but this check fails so everything stays fully far away. We need to
            // re-run this to fix them. But checking should be pretty infrequent when you're not even near the target, so just retry every so often.
            if (!InRange)
            {
                // wait longer if far away. 82 is approximate but minimum player speed.
                float timeToWait = offset.magnitude / Player.MaxSpeed;
                if (timeToWait < 0.2f)
                {
                    timeToWait = 0.2f;
                }
                // The wait is 50%–100% of the estimated travel time, with a 0.2 s floor, e.g. 820
                // units away waits 5–10 s.
                yield return new WaitForSeconds(((UnityEngine.Random.value + 1f) / 2f) * timeToWait);
            }
            else
            {
                // In range, polling is frequent and jittered to 0.1–0.2 s so instances spread over
                // frames.
                yield return new WaitForSeconds(0.1f + UnityEngine.Random.value * 0.1f);
            }
        }
    }
}
