// An ADSR envelope setting, sent to an envelope-module~ Pd component; shaped like SynthLFO.
using System;
using UnityEngine;

[Serializable]
public class SynthEnvelope {
	private string name;
	public bool enabled;
	
	public float attack;
	public float decay;
	public float sustain;
	public float release;
	
	public SynthEnvelope(string name, bool enabled, float attack, float decay, float sustain, float release) {
		this.name = name;
		this.enabled = enabled;
		
		this.attack = attack;
		this.decay = decay;
		this.sustain = sustain;
		this.release = release;
	}
	
	public string GetName() {
		return this.name;
	}
	
	/// <summary>
	/// Messages go to the envelope-module~ component, as ramped "list" values: attack, decay and
	/// release in ms, sustain as a level.
	/// </summary>
	public void SendEnvelope(GamePdComponent component, int fadeTime) {
		component.SendComponentMessage("set-attack", "list", attack, fadeTime);
		component.SendComponentMessage("set-decay", "list", decay, fadeTime);
		component.SendComponentMessage("set-sustain", "list", sustain, fadeTime);
		component.SendComponentMessage("set-release", "list", release, fadeTime);
	}
}
