/*
 * Opens the configured URL with Application.OpenURL when the widget stops at 1, resetting it to 0
 * first.
 */
using UnityEngine;

public class MenuButtonOpenUrl : MonoBehaviour
{
    public MenuWidgetSpawner widget;
    public string url;

    void Start()
    {
        var interpolator = widget.Interpolator;
        interpolator.Stopped += delegate
        {
            if (interpolator.Value == 1.0f)
            {
                interpolator.MoveTo(0.0f);

                Application.OpenURL(url);
            }
        };
    }
}
