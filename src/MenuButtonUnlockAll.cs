/*
 * Offers a confirmed unlock-all that sets the UnlockAll setting. It then drives every listed
 * unlock interpolator to 1 and disables its own button once everything is unlocked.
 */
using UnityEngine;
using System.Collections.Generic;

public class MenuButtonUnlockAll : MonoBehaviour
{
    private const string unlockAllSetting = "UnlockAll";

    public MenuWidgetSpawner widget;
    public Menu confirmationMenu;
    public MenuButtonConfirm confirmationOkButton;
    public List<Interpolator> unlockInterpolators;

    /// <summary>
    /// Event handlers only set this flag, and Update does the work, so several target changes in
    /// one frame cause one refresh. Nothing is checked until some target changes.
    /// </summary>
    bool refreshNeeded = false;
    
    void Start()
    {
        var widgetInterpolator = widget.Interpolator;
        var unlockAllInterpolator = Settings.Get(unlockAllSetting);

        widgetInterpolator.Stopped += delegate
        {
            if (widgetInterpolator.Value == 1.0f)
            {
                widgetInterpolator.MoveTo(0.0f);
                MenuManager.PushMenu(confirmationMenu);
            }
        };

        confirmationOkButton.Confirmed += delegate
        {
            unlockAllInterpolator.MoveTo(1);
        };

        unlockAllInterpolator.TargetChanged += delegate
        {
            refreshNeeded = true;
        };

        // Watching the individual unlocks lets the button disable itself once the last one is
        // unlocked by normal play.
        foreach (var inter in unlockInterpolators)
            inter.TargetChanged += delegate
            {
                refreshNeeded = true;
            };
    }

    void Update()
    {
        if (refreshNeeded)
        {
            if (Settings.Get(unlockAllSetting).TargetValue == 1f)
            {
                // Notifications are suppressed while the interpolators are moved in bulk.
                ShowNotification.Suppress = true;
                foreach (var inter in unlockInterpolators)
                    inter.MoveTo(1);
                ShowNotification.Suppress = false;
            }

            var allUnlocked = true;
            foreach (var inter in unlockInterpolators)
                if (inter.TargetValue != 1.0f)
                    allUnlocked = false;

            // The button is only ever made unclickable here; nothing in this class re-enables it.
            if (allUnlocked || Settings.Get(unlockAllSetting).TargetValue == 1f)
                if (widget.ClickableInterpolator != null)
                    widget.ClickableInterpolator.MoveTo(0);

            refreshNeeded = false;
        }
    }
}
