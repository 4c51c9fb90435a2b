/*
 * Scene singleton that owns the Pd sample components and the voice pools. Awake registers the
 * instance, and Initialize builds five pools once, on InitializeAudio or on the first Get. Each
 * sample file gets one "sample" Pd component keyed by filename. PrepareSample creates it,
 * LoadSample counts references and asks Pd to load the file on the first one, and UnloadSample
 * unloads it when the count returns to zero. Loading or fetching an unprepared sample logs an
 * error and prepares it on the spot.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;

public class SampleManager : MonoBehaviour {
	
	private static SampleManager instance;
	private bool initialized = false;

	/// <summary>
	/// Initialize is guarded by the initialized flag, so calling it here only ensures the pools
	/// exist even if InitializeAudio has not fired yet; returns null before any instance's Awake.
	/// </summary>
	public static SampleManager Get() {
		if (instance) {
			instance.Initialize();
		}
		return instance;
	}
	
	/// <summary>
	/// Filename to the Pd "sample" component holding that file; entries stay after unloading so the
	/// same component is reused.
	/// </summary>
	private Dictionary<string, GamePdComponent> samples = new Dictionary<string, GamePdComponent>();
	/// <summary>
	/// Number of outstanding LoadSample calls per filename; Pd loads at the step from 0 to 1 and
	/// unloads at the step from 1 to 0.
	/// </summary>
	private Dictionary<string, int> sampleReferenceCounts = new Dictionary<string, int>();
	/// <summary>
	/// Mono flag recorded at first preparation, checked by the assert in PrepareSample.
	/// </summary>
	private Dictionary<string, bool> sampleIsMono = new Dictionary<string, bool>();

	public ObjectPool<SampledSoundVoice> MonoPool { get; private set; }
	public ObjectPool<SampledSoundVoice> StereoPool { get; private set; }
	public ObjectPool<GamePdComponent> MonoLooperPool { get; private set; }
	public ObjectPool<GamePdComponent> StereoLooperPool { get; private set; }
	public ObjectPool<GamePdComponent> SynthPool { get; private set; }
	
	public List<string> SampleList() {
		List<string> result = new List<string>();
		foreach (var path in samples.Keys) {
			result.Add(path);
		}
		return result;
	}
	
	void Awake () {
		instance = this;
	}

	/// <summary>
	/// Added to a sound's rolloff max distance to get the load and unload radii, e.g. max distance
	/// 20 gives radii 30 and 32.
	/// </summary>
	public const float LoadingInnerBuffer = 10f;
	public const float LoadingOuterBuffer = 12f;

	void Start() {
	
		SceneManager.Instance.InitializeAudio += Initialize;
	
	}
	
	void Initialize () {
		if (!initialized) {
			initialized = true;
			// Fixed starting sizes: 8 mono one-shots, 2 stereo one-shots, 0 mono loopers, 11
			// stereo loopers and 8 synths; pools never grow on their own, so Request returns null
			// once these are taken.
			MonoPool = new ObjectPool<SampledSoundVoice>(
		    	delegate() { return MakeVoice(true); }, 8
			);
			StereoPool = new ObjectPool<SampledSoundVoice>(
			    delegate() { return MakeVoice(false); }, 2
			);
			MonoLooperPool = new ObjectPool<GamePdComponent>(
			    delegate() { return MakeGenericVoice("looper-mono~"); }, 0
			);
			StereoLooperPool = new ObjectPool<GamePdComponent>(
			    delegate() { return MakeGenericVoice("looper-stereo~"); }, 11
			);
			// The factory reads SynthPuzzleNetwork.instance while the pool constructor builds all
			// 8 voices here, so that instance must exist when Initialize runs.
			SynthPool = new ObjectPool<GamePdComponent>(
			    delegate() { return MakeGenericVoice("synth-component~", "lead-synth~", SynthPuzzleNetwork.instance.GetComponentName()); }, 8
			);
		}
	}
	
	private SampledSoundVoice MakeVoice(bool mono) {
		GameObject voiceObject = new GameObject();
		voiceObject.name = "SampledSoundVoice";
		SampledSoundVoice component = voiceObject.AddComponent<SampledSoundVoice>();
		component.Initialize(mono);
		return component;
	}
	
	private GamePdComponent MakeGenericVoice (string abstraction, params object[] args) {
		GameObject voiceObject = new GameObject();
		voiceObject.name = "Voice-" + abstraction;
		GamePdComponent component = voiceObject.AddComponent<GamePdComponent>();
		component.Create(abstraction, args);
		return component;
	}	
	
	private string GetSampleFilename(string localPath) {
		// E.g. "samples/x.wav" becomes the streaming assets path joined with "Pd" and then
		// "samples/x.wav".
		return Path.Combine(Path.Combine(Application.streamingAssetsPath, "Pd"), localPath);
	}
	
	public GamePdComponent PrepareSample(Sample sample) {
		return PrepareSample(sample.filename, sample.mono);
	}
	
	private GamePdComponent PrepareSample(string audioSample, bool mono) {
		if (!samples.ContainsKey(audioSample)) {
			// The sample component is added to this manager's own game object, not to the sound
			// that asked for it.
			GamePdComponent component = gameObject.AddComponent<GamePdComponent>();
			component.Create("sample");
			GamePd.game_pd_prepare_sample(GetSampleFilename(audioSample), component.GetComponentName());
			samples[audioSample] = component;
			sampleIsMono[audioSample] = mono;
		}
		// A file must always be requested with the mono flag it was first prepared with, since one
		// component serves every user of that file.
		Assert.Condition(sampleIsMono[audioSample] == mono, "same sample was loaded as mono and stereo: " + audioSample);
		return samples[audioSample];
	}
	
	public GamePdComponent LoadSample(Sample sample) {
		return LoadSample(sample.filename, sample.mono);
	}
	
	private GamePdComponent LoadSample(string audioSample, bool mono) {
		if (!samples.ContainsKey(audioSample)) {
			UnityEngine.Debug.LogError("Sample wasn't prepared: '" + audioSample + "'");
			PrepareSample(audioSample, mono);
		}
		// Worked case: two sounds load the same file, so the count goes 1 (Pd load) then 2 (no
		// call); two unloads take it to 1 then 0 (Pd unload).
		if (!sampleReferenceCounts.ContainsKey(audioSample)) {
			sampleReferenceCounts[audioSample] = 0;
		}
		sampleReferenceCounts[audioSample] += 1;
		if (sampleReferenceCounts[audioSample] == 1) {
			GamePd.game_pd_load_sample(GetSampleFilename(audioSample), samples[audioSample].GetComponentName());
		}
		return samples[audioSample];
	}
	
	public void UnloadSample(Sample sample) {
		// An unload without a matching load logs and returns, so the count never drops below zero.
		if (!sampleReferenceCounts.ContainsKey(sample.filename) || sampleReferenceCounts[sample.filename] == 0) {
			UnityEngine.Debug.LogError("Trying to unload a sample that wasn't loaded");
			return;
		}
		sampleReferenceCounts[sample.filename] -= 1;
		if (sampleReferenceCounts[sample.filename] == 0) {
			// Only the file data is released; the component stays in samples, so a later
			// LoadSample reloads into it.
			GamePd.game_pd_unload_sample(GetSampleFilename(sample.filename));
		}
	}
	
	public GamePdComponent GetSampleComponent(Sample sample) {
		if (!samples.ContainsKey(sample.filename)) {
			UnityEngine.Debug.LogError("Sample wasn't prepared: '" + sample.filename + "'");
			PrepareSample(sample.filename, sample.mono);
		}
		return samples[sample.filename];
	}
	
	
}
