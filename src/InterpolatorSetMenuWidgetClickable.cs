/*
 * Makes the listed widgets clickable only while every listed interpolator targets 1. It rechecks
 * whenever any target changes.
 */
using UnityEngine;
using System.Collections.Generic;

public class InterpolatorSetMenuWidgetClickable : MonoBehaviour
{
    public List<MenuWidgetSpawner> widgets;
    public List<Interpolator> interpolators;

    void Start()
    {
        foreach (var interpolator in interpolators)
            interpolator.TargetChanged += _ => { Refresh(); };

        Refresh();
    }

    void Refresh()
    {
        // An empty interpolator list leaves at1 true, so the widgets become clickable.
        var at1 = true;
        foreach (var interpolator in interpolators)
            if (interpolator.TargetValue != 1.0f)
                at1 = false;

        foreach (var widget in widgets)
            widget.ClickableInterpolator.MoveTo(at1 ? 1 : 0);
    }
}
