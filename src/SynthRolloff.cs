/*
 * Describes a distance rolloff curve and maximum distance for a Pd component, with value equality
 * so that two settings can be compared.
 */
using UnityEngine;
using System;

[Serializable]
public class SynthRolloff {
	public enum rolloffTypes {
		Default = -1,
		Shelf,
		SquareRootCos,
		Linear,
		Cos,
		Log
	}
	public rolloffTypes rolloff;
	
	public float maxDistance;
	
	public SynthRolloff(rolloffTypes rolloff, float maxDistance) {
		this.rolloff = rolloff;
		this.maxDistance = maxDistance;
	}
	
	/// <summary>
	/// Indexed by the enum's integer value, so the entries line up with Shelf (0) through Log (4).
	/// </summary>
	static string[] rolloffNames = new string[5] {"rolloff-shelf", "rolloff-sqrootcos", "rolloff-linear", "rolloff-cos", "rolloff-log"};
	
	private string RolloffToString(rolloffTypes rolloff) {
		return rolloffNames[(int)rolloff];
	}
	
	public void SendRolloff(GamePdComponent component) {
		RolloffMessage(GamePd.SendPdMessage, component);
	}
	
	/// <summary>
	/// Builds both messages and hands each to the given action; SendRolloff passes
	/// GamePd.SendPdMessage.
	/// </summary>
	public void RolloffMessage(GamePd.MessageAction action, GamePdComponent component) {
		action(component.ComponentMessage("set-rolloff-type", "symbol", RolloffToString(rolloff)));
		action(component.ComponentMessage("set-rolloff-max", "float", maxDistance));
	}
	
	public override bool Equals(object otherObj) {
		SynthRolloff otherRolloff = otherObj as SynthRolloff;
		return otherRolloff != null
			&& this.rolloff == otherRolloff.rolloff
			&& this.maxDistance == otherRolloff.maxDistance;
	}
	
	/// <summary>
	/// XOR of the two fields' hashes keeps instances that are equal under Equals hashing alike.
	/// </summary>
	public override int GetHashCode() {
		return rolloff.GetHashCode() ^ maxDistance.GetHashCode();
	}
}
