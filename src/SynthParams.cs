// A synth signal: what a node passes along its beams, and what modulates a node.
[System.Serializable]
public class SynthParams {
	public enum WaveShape { Any, Sine, Triangle, Square, Saw }

	public int midiNote;
	public WaveShape waveShape;
	public float amplitude;
	public float distortion;

	public SynthParams(int midiNote, WaveShape waveShape, float amplitude, float distortion) {
		this.midiNote = midiNote;
		this.waveShape = waveShape;
		this.amplitude = amplitude;
		this.distortion = distortion;
	}
}
