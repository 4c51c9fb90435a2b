/*
 * After scene initialization, keeps a list of SynthNodes and the global tempo flag in step with
 * the interpolator's target; without an interpolator everything stays on.
 */
using UnityEngine;
using System.Collections.Generic;

public class GlobalTempoToggle : MonoBehaviour {
	public Interpolator interpolator;
	public List<SynthNode> nodesToPlay;
	
	void Start() {
		SceneManager.Instance.InitializationDone += () => {
			if(interpolator != null) {
				interpolator.TargetChanged += (a) => { Refresh(); };
			}
			Refresh();
		};
	}
	
	/// <summary>
	/// Messages go between the atomic block calls; the snap-to-bar bang is sent before the play
	/// flag, and only when switching on.
	/// </summary>
	void Refresh() {
		GamePd.BeginAtomicMessageBlock();
		var active = interpolator == null || interpolator.TargetValue != 0;
		foreach(var node in nodesToPlay) {
			node.SetActive(active);
		}
		if(active) {
			GamePd.SendPdMessage("global-tempo-snap-to-bar", "bang");
		}
		GamePd.SendPdMessage("play-global-tempo", "float", active ? 1 : 0);
		GamePd.EndAtomicMessageBlock();
	}
}
