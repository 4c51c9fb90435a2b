/*
 * Creates its widget from a prefab in Awake, parents it with no offset, and exposes the widget's
 * interpolators, so other scripts can use Interpolator from Start onward.
 */
using UnityEngine;

public class MenuWidgetSpawner : MonoBehaviour {
	public MenuWidget widgetPrefab;
	public string text;

	public Interpolator Interpolator { get; private set; }
	public Interpolator ClickableInterpolator { get; private set; }
	private MenuWidget widget;

	public void SetText(string text) {
		widget.SetText(text);
	}

	private void Awake() {
		widget = (MenuWidget)Instantiate(widgetPrefab);
		widget.transform.parent = transform;
		widget.transform.localPosition = Vector3.zero;
		widget.transform.localRotation = Quaternion.identity;
		widget.transform.localScale = Vector3.one;
		widget.SetText(text);
		Interpolator = widget.interpolator;
		ClickableInterpolator = widget.clickableInterpolator;
		if (ClickableInterpolator != null) {
			// Widgets that have a clickable interpolator start clickable, set instantly.
			ClickableInterpolator.WarpTo(1f);
		}
	}
}
