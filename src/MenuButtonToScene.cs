using UnityEngine;

public class MenuButtonToScene : MonoBehaviour
{
    public MenuWidgetSpawner widget;

    public SceneManager.Scene target;

    void Start()
    {
        var interpolator = widget.Interpolator;
        interpolator.Stopped += delegate
        {
            if (interpolator.Value == 1.0f)
            {
                // The scene load is requested before the widget is reset to 0.
                SceneManager.Instance.LoadScene(target);
                interpolator.MoveTo(0.0f);
            }
        };
    }
}
