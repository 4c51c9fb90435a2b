using UnityEngine;
using System.Collections.Generic;

public class InterpolatorSetMenuWidgetClickable : MonoBehaviour
{
    public List<MenuWidgetSpawner> widgets;
    public List<Interpolator> interpolators;

    void Start()
    {
        foreach (var inp in interpolators)
            inp.TargetChanged += _ => { Refresh(); };

        Refresh();
    }

    /// <summary>
    /// The widgets are clickable only when every interpolator targets 1; an empty list leaves them
    /// clickable.
    /// </summary>
    void Refresh()
    {
        var at1 = true;
        foreach (var i in interpolators)
            if (i.TargetValue != 1.0f)
                at1 = false;

        foreach (var widget in widgets)
            widget.ClickableInterpolator.MoveTo(at1 ? 1 : 0);
    }
}
