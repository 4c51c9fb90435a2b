using UnityEngine;

/// <summary>
/// Switches between simple and advanced control sets. Setting UseAdvancedControls moves one
/// interpolator to 1 or 0, and each target change fades one set out and the other in.
/// </summary>
public class SynthInstrumentControlPanelSwitcher : MonoBehaviour {
	// links
	public Interpolator controlTypeInterpolator;
	public Interpolator simpleControlsInterpolator;
	public Interpolator advancedControlsInterpolator;
	
	// accesssors
	public bool UseAdvancedControls {
		set { controlTypeInterpolator.MoveTo(value ? 1 : 0); }
		get { return controlTypeInterpolator.TargetValue == 1; }
	}
	
	public void Start() {
		controlTypeInterpolator.TargetChanged += delegate(Interpolator i) {
			if (UseAdvancedControls) {
				simpleControlsInterpolator.MoveTo(0);
				advancedControlsInterpolator.MoveTo(1);
			} else {
				advancedControlsInterpolator.MoveTo(0);
				simpleControlsInterpolator.MoveTo(1);
			}
		};
	}
}
