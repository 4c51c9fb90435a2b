/*
 * Sends the player back to home when the widget stops at 1, resetting it to 0 first.
 */
using UnityEngine;

public class MenuButtonRespawn : MonoBehaviour
{
    public MenuWidgetSpawner widget;

    void Start()
    {
        var interpolator = widget.Interpolator;
        interpolator.Stopped += delegate
        {
            if (interpolator.Value == 1.0f)
            {
                interpolator.MoveTo(0.0f);
                
                Player.Get().ReturnToHome();
            }
        };
    }
}
