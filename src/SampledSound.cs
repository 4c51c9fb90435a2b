/*
 * Plays one-shot samples through voices borrowed from SampleManager's mono or stereo pool. Start
 * builds a temporary Sample from the hidden inline fields if none is assigned. On InitializeAudio
 * it picks the pool, prepares the sample, and adds a proximity check that loads and unloads the
 * sample data as the player approaches and leaves. Play takes a voice and subscribes to its
 * Stopped event, and StoppedHandler returns the voice to the pool. Only the newest voice is
 * tracked for Stop.
 */
using System;
using UnityEngine;

// A sound which fires once when it is played.
// Is able to overlap with itself as long as there are voices available in the pool.
[Serializable]
public class SampledSound : MonoBehaviour {

	/// <summary>
	/// Null until InitializeAudio fires, so Play before then does nothing.
	/// </summary>
	private ObjectPool<SampledSoundVoice> pool;
	private SampledSoundVoice voice;

	public Sample sample;

	[HideInInspector]
	public string audioSample = "samples/";
	[HideInInspector]
	public bool soundIsMono = true;
	[HideInInspector]
	public float speed = 1f;
	[HideInInspector]
	public float speedVariation = 0f;
	[HideInInspector]
	public int channel = 1;// [1..2]
	[HideInInspector]
	public float gain = 0.5f;
	[HideInInspector]
	public SynthRolloff rolloff = new SynthRolloff(SynthRolloff.rolloffTypes.Cos, 20);
	[HideInInspector]
	public float panAmount = 1f;
	[HideInInspector]
	public float reverbGain = 0f;
	[HideInInspector]
	public float delayGain = 0f;

	public void Play () {
		if (pool == null) {
			return;
		}
		// With the pool empty Request returns null and this play is skipped without a message.
		voice = pool.Request();
		if (voice) {
			voice.Stopped += StoppedHandler;
			// The decision to follow this transform uses this component's hidden panAmount and
			// rolloff fields, while the playback settings themselves come from the sample.
			if (panAmount > 0f || rolloff.maxDistance > 0f) {
				voice.SetTarget(transform);
			}
			voice.Play(sample);
		}
	}

	public void Stop () {
		// Default fade of 5 ms.
		StopWithFade(5f);
	}

	public void StopWithFade (float fadeTimeMs) {
		if (voice != null) {
			voice.Stop(fadeTimeMs);
		}
	}

	void Start () {
		if (sample == null) {
			Debug.LogWarning("Creating temp Sample for " + this, this);
			sample = ScriptableObject.CreateInstance<Sample>();
			sample.filename = audioSample;
			sample.mono = soundIsMono;
			sample.speed = speed;
			sample.speedVariation = speedVariation;
			sample.outputParams.channel = channel;
			sample.outputParams.gain = gain;
			sample.outputParams.rolloff = rolloff;
			sample.outputParams.panAmount = panAmount;
			sample.outputParams.reverbGain = reverbGain;
			sample.outputParams.delayGain = delayGain;
		}
		// Pool selection and loading wait for InitializeAudio, because SampleManager builds its
		// pools then.
		SceneManager.Instance.InitializeAudio += () => {
			if (sample.mono) {
				pool = SampleManager.Get().MonoPool;
			} else {
				pool = SampleManager.Get().StereoPool;
			}
			SampleManager.Get().PrepareSample(sample);
			PlayerProximityCheck proximityCheck = gameObject.AddComponent<PlayerProximityCheck>();
			// E.g. rolloff max distance 20 gives a load radius of 30 and an unload radius of 32.
			proximityCheck.innerRadius = sample.outputParams.rolloff.maxDistance + SampleManager.LoadingInnerBuffer;
			proximityCheck.outerRadius = sample.outputParams.rolloff.maxDistance + SampleManager.LoadingOuterBuffer;
			proximityCheck.EnteredRange += (a) => {
				SampleManager.Get().LoadSample(sample);
			};
			proximityCheck.LeftRange += (a) => {
				SampleManager.Get().UnloadSample(sample);
			};
		};
	}

	/// <summary>
	/// Runs for every voice this sound started, including older overlapping ones, so each goes back
	/// to the pool.
	/// </summary>
	void StoppedHandler (SampledSoundVoice v) {
		v.Stopped -= StoppedHandler;
		pool.Return(v);
		// Clears the reference only if the stopping voice is the tracked one, so an older voice
		// finishing does not drop a newer one.
		if (voice == v) {
			voice = null;
		}
	}

	void OnDrawGizmosSelected() {
		if (rolloff.maxDistance > 0f) {
			Gizmos.color = new Color(1f, 0f, 0f, 1f);
			Gizmos.DrawWireSphere(transform.position, rolloff.maxDistance);
		}
	}

}
