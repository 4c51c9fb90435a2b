/*
 * Turns on a goal's highlight interpolators when every dependency is fully satisfied and this goal
 * is not yet targeted as satisfied. It rechecks whenever a dependency's satisfied interpolator
 * stops or this goal's own target changes.
 */
using UnityEngine;
using System.Collections.Generic;

public class Goal : MonoBehaviour
{
    public List<Goal> dependencies;
    public Interpolator satisfied;
    public List<Interpolator> highlight;

    void Start()
    {
        Assert.NonNull(satisfied);

        foreach (Goal goal in dependencies)
            goal.satisfied.Stopped += InterpolatorHandler;

        satisfied.TargetChanged += InterpolatorHandler;
        Refresh();
    }

    void InterpolatorHandler(Interpolator unused)
    {
        Refresh();
    }

    void Refresh()
    {
        bool enable = true;

        foreach (Goal goal in dependencies)
        {
            // Reads the current Value, so a dependency still moving toward 1 does not count yet.
            if (goal.satisfied.Value < 1.0f)
                enable = false;
        }

        if (satisfied.TargetValue != 0.0f)
            enable = false;

        foreach (Interpolator interpolator in highlight)
            interpolator.MoveTo(enable ? 1 : 0);
    }
}
