/*
 * Drives a file-choosing menu. Each time the menu opens, it reloads the sorted save list for
 * Category. It enables OK only for a valid filename and raises Confirmed with the chosen name,
 * going through the overwrite warning when that menu exists and the name is already taken.
 */
using UnityEngine;

public class MenuFile : MonoBehaviour
{
    public Menu thisMenu;
    public MenuList fileList;
    public string Category { get; set; }
    
    public MenuWidgetSpawner okWidget;
    public Menu overwriteWarningMenu;

    public delegate void ConfirmedHandler(string filename);

    public event ConfirmedHandler Confirmed;

    void Start()
    {
        if (overwriteWarningMenu != null)
            overwriteWarningMenu.GetComponentInChildren<MenuButtonConfirm>().Confirmed += delegate
                {
                    if (Confirmed != null)
                        Confirmed(fileList.Filename);
                };

        okWidget.Interpolator.Stopped += delegate
        {
            if (okWidget.Interpolator.Value == 1.0f)
            {
                okWidget.Interpolator.MoveTo(0.0f);
                
                // The warning is shown only when a warning menu is assigned and the name already
                // exists. Otherwise Confirmed is raised directly.
                if (overwriteWarningMenu && fileList.FilenameExists)
                    MenuManager.PushMenu(overwriteWarningMenu);
                else
                    Confirmed(fileList.Filename);
            }
        };

        fileList.FilenameChanged += delegate
        {
            OnFilenameChange();

        };

        // The initial check sets the OK button's state before any filename change arrives.
        OnFilenameChange();

        thisMenu.showingInterpolator.TargetChanged += delegate
        {
            if (thisMenu.showingInterpolator.TargetValue == 1.0f)
            {
                // The list is reloaded only when the menu's target becomes 1, and it is sorted
                // before display.
                var list = GameState.ListSaveStates(Category);
                list.Sort();
                fileList.SetChoices(list);
            }
        };
    }

    void OnFilenameChange()
    {
        // A name must be non-null and non-empty. In menus with an overwrite warning it also must
        // not start with "FRACT ", so for example "FRACT demo" disables OK there.
        var fileValid =
            fileList.Filename != null &&
            fileList.Filename != string.Empty &&
            (overwriteWarningMenu == null || !fileList.Filename.StartsWith("FRACT "));
        okWidget.ClickableInterpolator.MoveTo(fileValid ? 1 : 0);
    }
}
