/*
 * Pops the specific menu in menuToClose, rather than just the top one, when the widget stops at 1.
 */
using UnityEngine;

public class MenuButtonReturn : MonoBehaviour
{
    public MenuWidgetSpawner widget;
    public Menu menuToClose;

    void Start()
    {
        var interpolator = widget.Interpolator;
        interpolator.Stopped += delegate
        {
            if (interpolator.Value == 1.0f)
            {
                interpolator.MoveTo(0.0f);
                
                MenuManager.PopMenu(menuToClose);
            }
        };
    }
}
