/*
 * Opens the save folder for the configured category in the system file browser when the widget
 * stops at 1.
 */
using UnityEngine;

public class MenuButtonOpenFolder : MonoBehaviour
{
    public MenuWidgetSpawner widget;
    public string category;
    
    void Start()
    {
        var interpolator = widget.Interpolator;
        interpolator.Stopped += delegate
        {
            if (interpolator.Value == 1.0f)
            {
                interpolator.MoveTo(0.0f);

                OpenFileBrowser(GameState.GetPath(category));
            }
        };
    }

    public static void OpenFileBrowser(string path)
    {
        string program;
        string arguments;

        // Only macOS (open) and Windows (explorer.exe) are handled. Other platforms log an error
        // and return without launching anything.
        switch (Application.platform)
        {
            case RuntimePlatform.OSXPlayer:
            case RuntimePlatform.OSXEditor:
                {
                    program = "open";
                    arguments = path;
                    break;
                }

            case RuntimePlatform.WindowsPlayer:
            case RuntimePlatform.WindowsEditor:
                {
                    program = "explorer.exe";
                    arguments = path;
                    break;
                }

            default:
                {
                    Debug.LogError("tried to open folder on unknown platform");
                    return;
                }
        }

        // The path is wrapped in a one-element list and passed through ProcessHelper.EscapeArgs
        // before the process starts.
        arguments = ProcessHelper.EscapeArgs(new string[]{ arguments });
        System.Diagnostics.Process.Start(program, arguments);
    }
}
