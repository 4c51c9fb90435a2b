/*
 * Guards starting a new game behind a confirmation menu whose OK button stays disabled for ten
 * seconds after the menu opens. The countdown is shown in its label.
 */
using UnityEngine;

public class MenuButtonStartNewGame : MonoBehaviour
{
    public MenuWidgetSpawner widget;
    public Menu confirmationMenu;
    public MenuButtonConfirm confirmationOkButton;
    
    /// <summary>
    /// Starting at -100 makes the first countdown 0, and oldCountdown -1 forces the first refresh
    /// to update the label.
    /// </summary>
    float lastOpenTime = -100f;
    int oldCountdown=-1;

    void Start()
    {
        var widgetInterpolator = widget.Interpolator;
        
        widgetInterpolator.Stopped += delegate
        {
            if (widgetInterpolator.Value == 1.0f)
            {
                widgetInterpolator.MoveTo(0.0f);
                lastOpenTime = Time.time;
                RefreshCountdown();
                MenuManager.PushMenu(confirmationMenu);
            }
        };

        confirmationOkButton.Confirmed += delegate
        {
            GameSaver.StartNewGame();
        };
    }
    
    void Update()
    {
        RefreshCountdown();
    }

    void RefreshCountdown()
    {
        // The cast truncates the value. If opened at t = 100, then at t = 103.4 this gives
        // (int)6.6 = 6. Past ten seconds it goes negative and is clamped to 0.
        var countdown = (int)(10f - (Time.time - lastOpenTime));
        if (countdown < 0) countdown = 0;
        // The button and label are touched only when the whole-second value changes, not every
        // frame.
        if (countdown != oldCountdown)
        {
            var okWidget = confirmationOkButton.widget;
            okWidget.ClickableInterpolator.MoveTo(countdown == 0 ? 1 : 0);
            if(countdown == 0)
                okWidget.SetText("DISCARD SAVEGAME");
            else
                okWidget.SetText("DISCARD SAVEGAME (" + countdown + ")");
            oldCountdown = countdown;
        }
    }
}
