using UnityEngine;

public class OpenMenuOnInterpolator : MonoBehaviour
{
    public Interpolator interpolator;
    public Menu menu;

    void Start()
    {
        // Fires when the interpolator comes to rest; only a full press at 1 opens the menu.
        interpolator.Stopped += ( Interpolator a ) =>
        {
            if (interpolator.Value == 1f)
            {
                // move the interpolator backwards so that it can shift the menu down
                interpolator.MoveTo(0f);

                // push the new menu
                if(MenuManager.StackEmpty)
                    MenuManager.PushMenu( menu );
            }
        };
    }
}
