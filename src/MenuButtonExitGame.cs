/*
 * Quits the application when the interpolator stops at 1, resetting it to 0 first.
 */
using UnityEngine;

public class MenuButtonExitGame : MonoBehaviour
{
    public Interpolator interpolator;

    void Start()
    {
        interpolator.Stopped += delegate
            {
                if (interpolator.Value == 1.0f)
                {
                    interpolator.MoveTo(0.0f);
                    Application.Quit();
                }
            };
    }
}
