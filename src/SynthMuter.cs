using System.Collections.Generic;
using UnityEngine;

/*
 * Mutes a list of synth nodes according to valuePanel/valueSlider
 */
public class SynthMuter : MonoBehaviour {
	// links
	public Interpolator interpolator;
	public List<SynthNode> targetNodes;

	// Use this for initialization
	void Start() {
		interpolator.TargetChanged += delegate(Interpolator i) {
			UpdateMute();
		};
		// Instruments created after Start are muted when their creation event fires. Any non-zero
		// target counts as muted.
		foreach (SynthNode node in targetNodes) {
			node.InstrumentSourceCreated += delegate(SynthNode n) {
				UpdateMute();
			};
		}
	}
	
	void UpdateMute() {
		foreach (SynthNode node in targetNodes) {
			if (node.GetInstrument() != null) {
				node.GetInstrument().SetMuted(interpolator.TargetValue != 0);
			}
		}
	}
}
