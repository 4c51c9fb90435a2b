/*
 * Keeps the HighLatency setting, its toggle widget and the audio backend's mode in agreement.
 * Turning the widget on opens a confirmation menu and applies only on confirm; turning it off
 * applies immediately. Once audio initializes, the stored setting is applied. After that, Update
 * copies the backend's actual state back whenever it differs.
 */
using UnityEngine;

public class MenuButtonHighLatency : MonoBehaviour
{
    public MenuWidgetSpawner widget;
    public Menu confirmationMenu;
    public MenuButtonConfirm confirmationOkButton;

    Interpolator settingInterpolator;

    bool initialized;

    void Start()
    {
        var widgetInterpolator = widget.Interpolator;
        settingInterpolator = Settings.Get("HighLatency");

        widgetInterpolator.Stopped += delegate
        {
            // Reacting only when the widget disagrees with the setting keeps the MoveTo calls
            // below from triggering another confirmation.
            if (widgetInterpolator.TargetValue != settingInterpolator.TargetValue)
            {
                if (widgetInterpolator.TargetValue == 1.0f)
                    MenuManager.PushMenu(confirmationMenu);
                else
                    SetHighLatency(false);
            }
        };

        SceneManager.Instance.InitializeAudio += delegate
        {
            SetHighLatency(settingInterpolator.TargetValue != 0);
            initialized = true;
        };

        confirmationOkButton.Confirmed += delegate
            {
                SetHighLatency(true);
            };
    }

    void Update()
    {
        // The initialized flag keeps Update idle until audio has been initialized and the setting
        // applied.
        if (initialized && GamePd.GetUsingHighLatency() != (settingInterpolator.TargetValue != 0f))
        {
            settingInterpolator.MoveTo(GamePd.GetUsingHighLatency() ? 1 : 0);
            widget.Interpolator.MoveTo(GamePd.GetUsingHighLatency() ? 1 : 0);
        }
    }

    private void SetHighLatency(bool useHighLatency)
    {
        print("MenuButtonHighLatency.SetHighLatency " + useHighLatency);
        // When the backend rejects the change, both the setting and the widget fall back to off.
        if (GamePd.SetHighLatency(useHighLatency))
        {
            settingInterpolator.MoveTo(useHighLatency ? 1 : 0);
            widget.Interpolator.MoveTo(useHighLatency ? 1 : 0);
        }
        else
        {
            settingInterpolator.MoveTo(0f);
            widget.Interpolator.MoveTo(0f);
        }
    }
}
