/*
 * On OnNetworkConnected, sets the sequencer's tempo divisor from tempoDivisors and refreshes it
 * whenever the interpolator target changes.
 */
using UnityEngine;
using System.Collections.Generic;

public class SequencerSpeedControl : MonoBehaviour {
	public Interpolator interpolator;
	public List<int> tempoDivisors;
	public SequencedModulation sequencer;
	private void OnNetworkConnected() {
		if(interpolator != null && sequencer != null) {
			interpolator.TargetChanged += (a) => { Refresh(); };
			Refresh();
		}
	}
	void Refresh() {
		// The target is truncated: 2.0 or 2.9 both select tempoDivisors[2].
		sequencer.GetSequencer().SetTempoDivisor(tempoDivisors[(int)interpolator.TargetValue]);
	}
}
