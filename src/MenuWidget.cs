/*
 * Base class for menu controls, giving a value interpolator, an optional clickable interpolator
 * and a label setter.
 */
using UnityEngine;

public abstract class MenuWidget : MonoBehaviour {
	public Interpolator interpolator;
	public Interpolator clickableInterpolator;

	public abstract void SetText(string text);
}
