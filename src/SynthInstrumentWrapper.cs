using UnityEngine;

/// <summary>
/// Base for instruments that build a [synth~] Pd component and push their voice settings into it
/// through CreateSynth.
/// </summary>
public abstract class SynthInstrumentWrapper : MonoBehaviour {

	[System.Serializable]
	public class LfoSetting {

		private string name;

		public float gain;
		public float dcOffset;

		public LfoSetting(string lfoName, float lfoGain, float dcOffset) {
			this.name = lfoName;
			this.dcOffset = dcOffset;
			this.gain = lfoGain;
		}

		/// <summary>
		/// Messages only go out when called; CreateSynth calls this only when the instrument LFO is
		/// enabled and this gain is non-zero.
		/// </summary>
		public void SendSettings(GamePdComponent synthComponent) {
			synthComponent.SendComponentMessage("set-" + name + "-dc-offset", "list", dcOffset, fadeTime);
			synthComponent.SendComponentMessage("set-" + name + "-gain", "list", gain, fadeTime);
		}

	}

	/// <summary>
	/// Ramp time passed with every "list" message so changes glide; it is a static constant, so
	/// every instance and LfoSetting shares the same value.
	/// </summary>
	protected const int fadeTime = 20;
	public float detune = 0; // Octave separation
	public int channelNumber = 1;

	// General Controls

	public SynthLFO instrumentLFO = new SynthLFO("LFO-one", false, 1, SynthLFO.WaveShape.sine, 1, 1);

	// Vibrato is controlled by [vibrato] object in synth~ vibrato-module.pd

	public float vibratoFrequency = 0.1f;
	public float vibratoAmount = 0.3f;

	// Filter is controlled by [filter] object in synth~

	public bool enableFilter = true; // Bypass the filter
	public float filterFrequency = 2000; // Used to be 2/3khz

	public SynthEnvelope filterFrequencyEnvelope = new SynthEnvelope("filter-frequency", true, 100, 1500, 0.5f, 10); // Used to have olds distortion envelope for filter (I think this was meant for lowpassing)
	public LfoSetting filterFrequencyLFO = new LfoSetting("filter-frequency-LFO", 0, 0);

	public float filterResonance = 4f; // Supposed to be "18" amount of bass when frequency w/ LFO is changed

	public SynthEnvelope filterResonanceEnvelope = new SynthEnvelope("filter-resonance", false, 0, 0, 1, 0);
	public LfoSetting filterResonanceLFO = new LfoSetting("filter-resonance-LFO", 0, 0);

	public SynthEnvelope amplitudeEnvelope = new SynthEnvelope("amplitude", true, 10, 500, 0.5f, 50);
	public LfoSetting amplitudeLFO = new LfoSetting("amplitude-LFO", 0, 0);

	// Make an envelope within the 'synth~' control
	protected void CreateEnvelopeComponent(GameObject target, GamePdComponent synthComponent, SynthEnvelope envelope) {
		GamePdComponent envelopeComponent = target.AddComponent<GamePdComponent>();
		envelopeComponent.Create("envelope-module~", synthComponent.GetComponentName());
		envelope.SendEnvelope(envelopeComponent, fadeTime);
		synthComponent.SendComponentMessage("set-" + envelope.GetName() + "-source", "symbol", envelopeComponent.GetComponentName());
	}

	// Add control of LFO values in the control box
	protected void CreateLFOComponent(GameObject target, GamePdComponent synthComponent, SynthLFO lfo) {
		lfo.SendLFO(synthComponent, SynthInstrumentWrapper.fadeTime); // Should only be able to do this once (3/29/2013)
	}

	/* Parameters needed to create an instrument:
	    Node: node this is on (to get network)
	    Target: Object to attach the component to
		Abstraction: Pd pacthname to use.  Channel is required in the patch to use for audio output.
			Channel should be one greater than channelNumber (which is used to route audio to opNodes)
		SynthArg: Extra arguments that can be passed to the patch
	    Note: Right now being sent inside self C# module to communicate parameters.  Need a better way!
	*/
	protected GamePdComponent CreateSynth(SynthNode node, GameObject target, string abstraction, string synthArg) {
		SynthPuzzleNetwork network = node.GetNetwork();
		// Create [synth~]
		GamePdComponent synthComponent = target.AddComponent<GamePdComponent>();
		synthComponent.UseTransform(true);
		synthComponent.Create("synth~", network.GetGamePdComponent().GetComponentName(), channelNumber, abstraction, synthArg);

		// Make changes in 'synth~'.  Override defaults of 'synth~' in SynthComponent.cs
		if (detune != 0) {
			synthComponent.SendComponentMessage("set-detune", "float", detune);
		}
		synthComponent.SendComponentMessage("use-filter", "float", enableFilter ? 1 : 0);
		
		synthComponent.SendComponentMessage("set-vibrato-frequency", "list", vibratoFrequency, fadeTime);
		synthComponent.SendComponentMessage("set-vibrato-amount", "list", vibratoAmount, fadeTime);

		synthComponent.SendComponentMessage("set-filter-frequency", "list", filterFrequency, fadeTime);
		synthComponent.SendComponentMessage("set-filter-resonance", "list", filterResonance, fadeTime);

		// Amplitude starts at 1 here; per-instrument loudness is set later through
		// SynthInstrument's "set-gain".
		synthComponent.SendComponentMessage("set-amplitude", "list", 1, fadeTime);

		// Make an envelope.  This is like a function generator.  Id control via output of the component envelope-module.pd - set source to "var-source"
		SynthEnvelope[] envelopes = new SynthEnvelope[3] {this.filterFrequencyEnvelope, this.filterResonanceEnvelope, this.amplitudeEnvelope};
		LfoSetting[] lfoSettings = new LfoSetting[3] {filterFrequencyLFO, filterResonanceLFO, amplitudeLFO};

		// Each enabled envelope adds a new envelope-module~ component to the target, so calling
		// CreateSynth twice on one object stacks duplicates.
		foreach (SynthEnvelope envelope in envelopes) {
			if (envelope.enabled) {
				this.CreateEnvelopeComponent(target, synthComponent, envelope);
			}
		}
		
		// Create LFO
		if (instrumentLFO.enabled == true) {
			CreateLFOComponent(target, synthComponent, instrumentLFO);
			foreach (LfoSetting setting in lfoSettings) {
				if (setting.gain != 0) {
					setting.SendSettings(synthComponent);
				}
			}
		}
		
		// Node index comes from the network, and the synth is attached to that network's component
		// by name.
		synthComponent.SendComponentMessage ("set-node", "float", network.GetNodeIndex(node));
		
		return synthComponent;
	}
}
