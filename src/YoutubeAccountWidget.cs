using UnityEngine;

public class YoutubeAccountWidget : MonoBehaviour
{
    public MenuWidgetSpawner loginButtonWidget;
    public MenuWidgetSpawner uploadButtonWidget;
    public MenuList menuList;
    public TextMesh accountName;

    // Use this for initialization
    void Start()
    {
        Interpolator i = loginButtonWidget.Interpolator;
        // The login button acts when its interpolator comes to rest at 1, then resets to 0.
        i.Stopped += (Interpolator a) =>
        {
            if (i.Value == 1f)
            {
                i.MoveTo(0);

                // A null user name means signed out, so the same button toggles between login and
                // logout.
                if (YoutubeUploadController.UserName == null)
                    YoutubeUploadController.LogIn();
                else
                    YoutubeUploadController.LogOut();
            }
        };
    }

    void Update()
    {
        Interpolator i = uploadButtonWidget.ClickableInterpolator;

        // Upload is only clickable while signed in and a file name is present.
        if (YoutubeUploadController.UserName != null && menuList.FilenameExists)
            i.MoveTo(1);
        else
            i.MoveTo(0);

        if (YoutubeUploadController.UserName == null)
        {
            accountName.text = "---";
            loginButtonWidget.SetText("LOGIN");
        }
        else
        {
            accountName.text = YoutubeUploadController.UserName;
            loginButtonWidget.SetText("LOGOUT");
        }
    }
}
