/*
 * Binds a menu widget two ways to a named setting interpolator, so moving either one moves the
 * other, and starts the widget at the setting's current target.
 */
using UnityEngine;

public class MenuSetting : MonoBehaviour {
	public MenuWidgetSpawner widget;
	public string settingName;

	private void Start() {
		Interpolator setting = Settings.Get(settingName);
		Interpolator interpolator = widget.Interpolator;
		interpolator.TargetChanged += ((Interpolator a) => { setting.MoveTo(interpolator.TargetValue); });
		setting.TargetChanged += (Interpolator a) => { interpolator.MoveTo(setting.TargetValue); };
		interpolator.MoveTo(setting.TargetValue);
	}
}
