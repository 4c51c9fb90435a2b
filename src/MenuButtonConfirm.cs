/*
 * Once the widget's interpolator comes to rest at 1, raises Confirmed, resets the widget to 0 and
 * pops the top menu. Confirmed subscribers run before the pop.
 */
using UnityEngine;

public class MenuButtonConfirm : MonoBehaviour
{
    public MenuWidgetSpawner widget;
    
    public delegate void ConfirmationHandler();
    public event ConfirmationHandler Confirmed;
    
    void Start()
    {
        var interpolator = widget.Interpolator;
        interpolator.Stopped += delegate
        {
            if (interpolator.Value == 1.0f)
            {
                if (Confirmed != null)
                    Confirmed();
                interpolator.MoveTo(0.0f);

                MenuManager.PopMenu();
            }
        };
    }
}
