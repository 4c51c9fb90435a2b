/*
 * Unlocks the configured achievement once, the first time the linked interpolator stops at a
 * nonzero value; an Undefined achievement only logs an error and subscribes nothing.
 */
using UnityEngine;

public class InterpolatorSteamAchievement : MonoBehaviour {
	public Interpolator interpolator;
	public SteamManager.Achievement achievement;
	private bool triggered;

	void Start(){
		if(achievement == SteamManager.Achievement.Undefined){
			Debug.LogError("Undefined achievement", this);
			return;
		}
		interpolator.Stopped += delegate(Interpolator sender) {
			if(interpolator.Value != 0
			&& ! triggered){
				triggered = true;
				SteamManager.UnlockAchievement(achievement);
			}
		};
	}
}
