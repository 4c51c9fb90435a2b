/*
 * Serializable set of per-sound output settings that can send itself to a Pd component and
 * compares by value. OutputMessage passes channel, gain, rolloff, pan, reverb and delay settings
 * to the given action in that order, with the rolloff adding its own messages. The same routine
 * can therefore feed a direct send or any other message consumer. Equals and GetHashCode both
 * cover all six fields.
 */
using UnityEngine;

[System.Serializable]
public class OutputParams {
	
	public int channel = 1;
	public float gain = 1f;
	public SynthRolloff rolloff = new SynthRolloff(SynthRolloff.rolloffTypes.Cos, 20);
	public float panAmount = 1f;
	public float reverbGain = 0f;
	public float delayGain = 0f;
	
	/// <summary>
	/// Callers pass GamePd.SendPdMessage here to send immediately, as SampledSoundVoice and
	/// SampledSoundLooper do.
	/// </summary>
	public void OutputMessage(GamePd.MessageAction action, GamePdComponent component) {
		action(component.ComponentMessage("set-channel", "float", channel));
		action(component.ComponentMessage("set-gain", "float", gain));
		rolloff.RolloffMessage(action, component);
		action(component.ComponentMessage("set-pan-amount", "float", panAmount));
		action(component.ComponentMessage("set-reverb-gain", "float", reverbGain));
		action(component.ComponentMessage("set-delay-gain", "float", delayGain));
	}

	public override bool Equals(object otherObj) {
		if (otherObj is OutputParams) {
			OutputParams other = (OutputParams) otherObj;
			return channel == other.channel && gain == other.gain && rolloff.Equals(other.rolloff)
				&& panAmount == other.panAmount && reverbGain == other.reverbGain && delayGain == other.delayGain;
		} else {
			return false;
		}
	}
	
	/// <summary>
	/// XOR of the six field hashes, so objects that Equals treats as equal hash alike as long as
	/// SynthRolloff keeps its own Equals and GetHashCode consistent.
	/// </summary>
	public override int GetHashCode() {
		return channel.GetHashCode() ^ gain.GetHashCode()
			^ rolloff.GetHashCode() ^ panAmount.GetHashCode()
			^ reverbGain.GetHashCode() ^ delayGain.GetHashCode();
	}

}
