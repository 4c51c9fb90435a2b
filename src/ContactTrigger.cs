/*
 * Drives interpolators to 1 while any matching trigger overlaps this object, and back to 0 when
 * none do. A collider matches when its own or its parent's ContactTrigger has a triggerName equal
 * to this activatedBy. Condition interpolators gate triggering by moving this object's collider
 * and its Subtrigger children's colliders between layers whenever a condition target changes.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Respond to entering/exiting contact with another trigger.
/// </summary>
public class ContactTrigger : MonoBehaviour
{
    public string triggerName; // this sets interpolators full
    public string activatedBy; // other triggers enter this causes interpolators to go full

    public List<Interpolator> interpolators = new List<Interpolator>();

    // Triggering is only enabled while all condition interpolators are above 0
    public List<Interpolator> conditionInterpolators = new List<Interpolator>();

    /// <summary>
    /// Counts matching overlaps, so two overlapping triggers keep the output at 1 until both have
    /// exited.
    /// </summary>
    private int count = 0;

    private List<Collider> colliders = new List<Collider>();

    private void Start()
    {
        if (collider != null)
        {
            // The colliders gathered in Start are the only ones that RefreshCondition moves
            // between layers.
            colliders.Add(collider);
        }
        foreach (Subtrigger subtrigger in GetComponentsInChildren<Subtrigger>())
        {
            if (subtrigger.collider != null)
            {
                colliders.Add(subtrigger.collider);
            }
        }

        foreach (Interpolator condition in conditionInterpolators)
        {
            condition.TargetChanged += RefreshCondition;
        }
        // Applies the initial state; with an empty condition list, conditionsMet stays true and
        // triggering is enabled.
        RefreshCondition(null);
    }

    private void OnDestroy()
    {
        foreach (Interpolator condition in conditionInterpolators)
        {
            // Stops the condition interpolators from calling back into this destroyed component.
            condition.TargetChanged -= RefreshCondition;
        }
    }

    private void RefreshCondition(Interpolator unused)
    {
        bool conditionsMet = true;
        foreach (Interpolator condition in conditionInterpolators)
        {
            // Uses each condition's target, not its current value, so gating switches as soon as a
            // move begins.
            conditionsMet = conditionsMet && (condition.TargetValue > 0);
        }
        foreach (Collider colliderToEnable in colliders)
        {
             // Layer switching is the only means of enabling or disabling triggering; the collider
             // components themselves stay enabled.
             colliderToEnable.gameObject.layer = conditionsMet ? LayerMask.NameToLayer("Contact Trigger") : LayerMask.NameToLayer("Ignore All");
        }
    }

    private bool Matches(Collider other)
    {
        ContactTrigger otherTrigger = other.GetComponent<ContactTrigger>();
        if (otherTrigger == null)
        {
            // Lets a collider on a child object count as its parent's trigger.
            otherTrigger = other.transform.parent.GetComponent<ContactTrigger>();
        }
        // A null or empty activatedBy never matches, so such a trigger only acts as a source for
        // others.
        return (activatedBy != null && activatedBy != string.Empty &&
            otherTrigger != null && activatedBy == otherTrigger.triggerName);
    }

    private void OnTriggerEnter(Collider other)
    {
        if (Matches(other))
        {
            ++count;
            UpdateInterpolators();
        }
    }

    private void OnTriggerExit(Collider other)
    {
        if (Matches(other))
        {
            --count;
            UpdateInterpolators();
        }
    }

    private void UpdateInterpolators()
    {
        foreach (Interpolator interpolator in interpolators)
        {
            interpolator.MoveTo(count == 0 ? 0 : 1);
        }
    }
}
