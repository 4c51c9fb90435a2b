/*
 * Asset that describes one audio sample and how to play it. It holds a path that SampleManager
 * resolves under the Pd streaming assets folder, a mono flag, one-shot speed settings, looper
 * stretch and tempo settings, and output parameters. Equality compares clip, speed, speed
 * variation and output parameters only, so filename, mono, stretch and tempo do not affect it.
 */
using UnityEngine;

[System.Serializable]
public class Sample : ScriptableObject {

	public string filename = "samples/";

	public OutputParams outputParams = new OutputParams();

	public AudioClip clip;
	public bool mono = true;
	// In SampledSound:
	public string __Sampled_Sounds_;
	public float speed = 1f;
	public float speedVariation;
	// In SampledSoundLooper:
	public string __Sampled_Sound_Loopers_;
	public float stretch = 1f;
	public bool useGlobalTempo = false;

	public override bool Equals(object otherObj) {
		if (otherObj is Sample) {
			Sample other = (otherObj as Sample);
			return other != null && clip == other.clip && speed == other.speed
				&& speedVariation == other.speedVariation
				&& outputParams.Equals(other.outputParams);
		}
		return false;
	}
	public override int GetHashCode() {
		// A null clip contributes 0, so samples without a clip can still be hashed.
		return (clip != null ? clip.GetHashCode() : 0) ^ speed.GetHashCode()
			^ speedVariation.GetHashCode() ^ outputParams.GetHashCode();
	}
}
