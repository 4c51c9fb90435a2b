/*
 * Starts its own track instance at Start with the lead at gain 0 and the pad at padGain, then
 * plays it. Each physics step, it watches the player's horizontal speed and ramps the pad
 * frequency when walking starts or stops. The public setters each send their value and ramp time
 * as a component message.
 */
using UnityEngine;
public class SynthWorld : AmbientTrack {
	public string trackName = "tracks/synth-track~";
	public float leadGain = 0.2f;
	public float padGain = 0.2f;
	public float drumsWalkingGain = 0.4f;
	
	public void SetDrumsGain(float newGain, int rampTime) {
		component.SendComponentMessage("set-drums-gain", "list", newGain, rampTime);
	}

	public void SetSnareChance(float newChance, int rampTime) {
		component.SendComponentMessage("set-snare-chance", "list", newChance, rampTime);
	}

	public void DrumsEnvelopeStart(float sustainGain) {
		component.SendComponentMessage("drums-envelope-start", "float", sustainGain);
	}

	public void DrumsEnvelopeStop() {
		component.SendComponentMessage("drums-envelope-stop", "bang");
	}

	public void SetPadGain(float newGain, int rampTime) {
		component.SendComponentMessage("set-pad-gain", "list", newGain, rampTime);
	}

	public void SetPadPitch(float newPitch, int rampTime) {
		component.SendComponentMessage("set-pad-frequency", "list", newPitch, rampTime);
	}

	public void SetLeadGain(float newGain, int rampTime) {
		component.SendComponentMessage("set-lead-gain", "list", newGain, rampTime);
	}

	public void SetLeadChance(float newChance, int rampTime) {
		component.SendComponentMessage("set-lead-chance", "list", newChance, rampTime);
	}

	void Start() {
		MasterTrackStart(trackName);
		SetLeadGain(0, 5);
		SetPadGain(padGain, 10);
		Play();
	}

	void FixedUpdate() {
		MasterTrackUpdate();
		Vector3 velocity = playerMovement.TotalVelocity;
		// Dropping y means vertical movement does not count as walking.
		velocity.y = 0;
		float mag = velocity.magnitude;
		// The walking flag means a frequency message is sent only when the 0.3 threshold is
		// crossed, not on every step. Since walking starts false, no message is sent until the
		// speed first reaches 0.3.
		if(walking && mag < 0.3) {
			walking = false;
			SetPadPitch(110, 4000);
		}
		if(!walking && mag >= 0.3) {
			walking = true;
			SetPadPitch(440 * 16, 16000);
		}
	}
}
