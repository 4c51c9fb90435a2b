/*
 * Ties the YouTube account widgets to YoutubeUploadController. When the login button's
 * interpolator completes, it is reset and the button logs in if no user name is known, or logs out
 * otherwise. Each frame, the upload button is enabled only when a user is logged in and a file
 * name exists. The account label, shown as --- when no user is logged in, and the login caption
 * follow the current user name.
 */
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
        Interpolator loginInterpolator = loginButtonWidget.Interpolator;
        loginInterpolator.Stopped += (Interpolator a) =>
        {
            if (loginInterpolator.Value == 1f)
            {
                loginInterpolator.MoveTo(0);

                if (YoutubeUploadController.UserName == null)
                    YoutubeUploadController.LogIn();
                else
                    YoutubeUploadController.LogOut();
            }
        };
    }

    void Update()
    {
        Interpolator uploadInterpolator = uploadButtonWidget.ClickableInterpolator;

        if (YoutubeUploadController.UserName != null && menuList.FilenameExists)
            uploadInterpolator.MoveTo(1);
        else
            uploadInterpolator.MoveTo(0);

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
