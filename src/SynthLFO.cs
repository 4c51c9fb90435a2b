/*
 * Holds one LFO's settings and sends them to a Pd component as four messages.
 */
using System;
using UnityEngine;

[Serializable]
public class SynthLFO {
	private string name;
	public bool enabled;
	public float useGlobalTempo;
	public enum WaveShape
	{
		sine,
		triangle,
		square,
		saw,
		softTriangle,
		softSquare,
		softSaw
	};
	public WaveShape waveShape;
	
	public float frequency;
	public float gain;
	
	public SynthLFO(string name, bool enabled, float useGlobalTempo, WaveShape waveShape, float frequency, float gain) {
		this.name = name;
		this.enabled = enabled;
		this.useGlobalTempo = useGlobalTempo;
		this.waveShape = waveShape;
		
		this.frequency = frequency;
		this.gain = gain;
	}
	
	/// <summary>
	/// Indexed by the WaveShape ordinal, so its order must match the enum's seven members.
	/// </summary>
	static string[] waveShapeNames = new string[7] {"sine", "tri", "square", "saw", "soft-tri", "soft-square", "soft-saw"};
	
	private string WaveShapeToString(WaveShape waveShape) {
		return waveShapeNames[(int)waveShape];
	}
	
	public string GetName() {
		return this.name;
	}
	
	public void SendLFO(GamePdComponent component, int fadeTime) {
		component.SendComponentMessage("LFO-use-global-tempo", "float", useGlobalTempo);
		component.SendComponentMessage("set-LFO-wave-shape", "symbol", WaveShapeToString(waveShape));
		// Frequency and gain go as lists with fadeTime appended, while the tempo flag and wave
		// shape are sent as single values.
		component.SendComponentMessage("set-LFO-frequency", "list", frequency, fadeTime);
		component.SendComponentMessage("set-LFO-gain", "list", gain, fadeTime);
	}
}
