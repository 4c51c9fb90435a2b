using System.Collections.Generic;
using UnityEngine;

// A node of a synth beam puzzle: its outputs, instrument, beam material and state; its network decides its signal.
public class SynthNode : MonoBehaviour {

	public List<SynthNode> outputs = new List<SynthNode>();
	public bool isBlockable = true;
	public float connectionScale = 1;

	public event System.Action<SynthNode> InstrumentSourceCreated;

	internal SynthPuzzleNetwork network;
	internal bool active;
	internal SynthParams received;
	internal SynthParams output = new SynthParams(0, SynthParams.WaveShape.Any, 0, 0);
	private SynthInstrument instrument;
	private Material material;
	private SynthParams modulation;

	public SynthPuzzleNetwork GetNetwork() {
		return network;
	}

	public int GetIndex() {
		return network.GetNodeIndex(this);
	}

	public SynthInstrument GetInstrument() {
		return instrument;
	}

	/// <summary>
	/// A node with an instrument is a source: it sends its instrument's signal, played by a voice from the synth pool.
	/// </summary>
	public void SetInstrument(SynthInstrument instrument) {
		this.instrument = instrument;
		instrument.node = this;
		instrument.Initialize(SampleManager.Get().SynthPool.Request());
		if (InstrumentSourceCreated != null) {
			InstrumentSourceCreated(this);
		}
		network.Refresh();
	}

	public Material GetMaterial() {
		return material;
	}

	public void SetMaterial(Material material) {
		this.material = material;
	}

	public void SetActive(bool active) {
		network.SetNodeActive(this, active);
	}

	public bool IsActive() {
		return active;
	}

	public bool IsReceiving() {
		return received != null;
	}

	public void ActivateAllOutputs() {
		foreach (SynthNode destination in outputs) {
			network.SetConnectionActive(this, destination, true);
		}
	}

	/// <summary>
	/// The output is named by its destination's index in the network.
	/// </summary>
	public void SetOutputActive(int output, bool on) {
		network.SetConnectionActive(this, network.nodes[output], on);
	}

	public SynthParams GetOutputSignal() {
		return output;
	}

	// The network decides every signal as it changes, so there is nothing to ask the engine for.
	public void WatchOutputSignal() {
	}

	// From now on each field of p that is not 0 (or Any) replaces that of the signal passed on; an amplitude below 0 gives 0.
	public void Modulate(SynthParams p) {
		modulation = p;
		network.Refresh();
	}

	internal SynthParams Modulated(SynthParams signal) {
		SynthParams m = modulation;
		return m == null ? signal : new SynthParams(m.midiNote != 0 ? m.midiNote : signal.midiNote,
			m.waveShape != SynthParams.WaveShape.Any ? m.waveShape : signal.waveShape,
			Mathf.Max(0, m.amplitude != 0 ? m.amplitude : signal.amplitude),
			m.distortion != 0 ? m.distortion : signal.distortion);
	}

	public void Trigger() {
		if (instrument != null) {
			instrument.GetComponent().SendComponentMessage("trigger", "bang");
		}
	}
}
