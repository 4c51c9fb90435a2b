using UnityEngine;

/// <summary>
/// Unlike the other buttons, reacts to TargetChanged. The submenu opens as soon as the target
/// becomes 1, without waiting for the motion to stop.
/// </summary>
public class MenuButtonSubmenu : MonoBehaviour
{
    public MenuWidgetSpawner widget;
    public Menu submenu;

    void Start()
    {
        var interpolator = widget.Interpolator;
        interpolator.TargetChanged += delegate
        {
            if (interpolator.TargetValue == 1.0f)
            {
                interpolator.MoveTo(0.0f);

                MenuManager.PushMenu(submenu);
            }
        };
    }
}
