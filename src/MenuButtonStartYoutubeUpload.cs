/*
 * When the widget stops at 1, closes its own menu and then starts the upload on the progress menu.
 */
using UnityEngine;

public class MenuButtonStartYoutubeUpload : MonoBehaviour
{
    public Menu thisMenu;
    public MenuYoutubeUploadProgress uploadProgressMenu;
    public MenuWidgetSpawner widget;
    
    void Start()
    {
        var interpolator = widget.Interpolator;

        interpolator.Stopped += delegate
        {
            if (interpolator.Value == 1.0f)
            {
                interpolator.MoveTo(0.0f);
                MenuManager.PopMenu(thisMenu);
                uploadProgressMenu.StartUpload();
            }
        };
    }
}
