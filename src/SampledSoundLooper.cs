/*
 * Plays a looping sample through a voice borrowed from SampleManager's stereo looper pool,
 * starting and stopping it as the player enters range and as an optional play interpolator's
 * target changes. On InitializeAudio, Start adds one proximity check that sets inRange and drives
 * RefreshPlaying, and a wider one that loads and unloads the sample data. RefreshPlaying fades the
 * voice in and out and records when it may be freed. UpdatePosition runs on UpdateLate while a
 * voice is held, follows the transform, and returns the voice after that time.
 */
using System;
using System.Collections;
using UnityEngine;

[Serializable]
public class SampledSoundLooper : MonoBehaviour {
	/// <summary>
	/// Voice taken from the stereo looper pool; null whenever none is held.
	/// </summary>
	private GamePdComponent component;

	public Interpolator playInterpolator, playbackOffsetInterpolator;

	public Sample sample;

	public bool differentFadeOutTime;
	/// <summary>
	/// Fade times are in milliseconds; RefreshPlaying divides by 1000 when computing the release
	/// time.
	/// </summary>
	public float fadeTime = 10f;
	public float fadeOutTime;
	/// <summary>
	/// When set, the voice is held for the whole time in range rather than only while playing.
	/// </summary>
	public bool alwaysUseVoiceWhenInRange;
	/// <summary>
	/// Time.time before which UpdatePosition will not return a stopped voice; set by RefreshPlaying
	/// when a fade-out starts.
	/// </summary>
	public float dontDestroyComponentBeforeThisTime;

	[HideInInspector]
	public int channelNumber = 1;// [1..2]
	[HideInInspector]
	public float gain = 0.5f;
	[HideInInspector]
	public SynthRolloff rolloff = new SynthRolloff(SynthRolloff.rolloffTypes.Cos, 20);
	[HideInInspector]
	public float panAmount = 1f;
	[HideInInspector]
	public string audioSample = "samples/";
	[HideInInspector]
	public bool soundIsMono = true;
	[HideInInspector]
	public float stretch = 1f;
	[HideInInspector]
	public bool useGlobalTempo = false;

	private bool playing;
	private bool disableEditorRefreshing;
	private bool muted;

	// Debug.
	private bool voiceFailed;
	private Vector3 voiceFailureLocation;

	/// <summary>
	/// Set by the inner proximity check; playback only starts while this is true.
	/// </summary>
	private bool inRange = false;

	void Start () {
		if (sample == null) {
			Debug.LogWarning("Creating temp Sample for looper " + this, this);
			sample = ScriptableObject.CreateInstance<Sample>();
			sample.filename = audioSample;
			sample.mono = soundIsMono;
			sample.stretch = stretch;
			sample.useGlobalTempo = useGlobalTempo;
			sample.outputParams.channel = channelNumber;
			sample.outputParams.gain = gain;
			sample.outputParams.rolloff = rolloff;
			sample.outputParams.panAmount = panAmount;
			sample.outputParams.reverbGain = 0f;
			sample.outputParams.delayGain = 0f;
		}
		// Everything below waits for InitializeAudio, so the pools and sample components exist
		// before it runs.
		SceneManager.Instance.InitializeAudio += () => {
		PlayerProximityCheck playerProximityCheck;
		playerProximityCheck = gameObject.AddComponent<PlayerProximityCheck>();
		// E.g. max distance 20 gives a playback range of 25 to 26 and a loading range of 30 to 32,
		// so the data is loaded before the voice starts.
		playerProximityCheck.innerRadius = sample.outputParams.rolloff.maxDistance + 5f;
		playerProximityCheck.outerRadius = sample.outputParams.rolloff.maxDistance + 6f;
		playerProximityCheck.EnteredRange += (a) => {
			inRange = true;
			// The voice is taken before RefreshPlaying so that RefreshPlaying finds it already
			// held.
			if (alwaysUseVoiceWhenInRange) {
				CreateComponent();
			}
			RefreshPlaying();
		};
		playerProximityCheck.LeftRange += (a) => {
			inRange = false;
			// The fade-out is sent through the held voice first, and only then is the voice
			// returned.
			RefreshPlaying();
			if (alwaysUseVoiceWhenInRange) {
				DestroyComponent();
			}
		};

		SampleManager.Get().PrepareSample(sample);

		playerProximityCheck = gameObject.AddComponent<PlayerProximityCheck>();
		playerProximityCheck.innerRadius = sample.outputParams.rolloff.maxDistance + SampleManager.LoadingInnerBuffer;
		playerProximityCheck.outerRadius = sample.outputParams.rolloff.maxDistance + SampleManager.LoadingOuterBuffer;
		playerProximityCheck.EnteredRange += (a) => {
			SampleManager.Get().LoadSample(sample);
		};
		playerProximityCheck.LeftRange += (a) => {
			SampleManager.Get().UnloadSample(sample);
		};

		// Subscriptions are made only after audio initialization; OnDestroy removes them.
		if (playInterpolator != null) {
			playInterpolator.TargetChanged += OnInterpolatorChanged;
		}
		if (playbackOffsetInterpolator != null) {
			playbackOffsetInterpolator.ValueChanged += OnOffsetChanged;
		}
		};
	}

	private void UpdatePosition () {
		if (component != null) {
			if (component.transform.position != transform.position) {
				component.transform.position = transform.position;
			}
			// Returns the voice once playback has stopped and the fade deadline has passed; with
			// alwaysUseVoiceWhenInRange the LeftRange handler returns it instead.
			if (!playing && !alwaysUseVoiceWhenInRange && dontDestroyComponentBeforeThisTime < Time.time) {
				DestroyComponent();
			}
		}
	}
	
	/// <summary>
	/// Both interpolators are unsubscribed, and a held voice goes back to the pool.
	/// </summary>
	void OnDestroy () {
		if (playInterpolator != null) {
			playInterpolator.TargetChanged -= OnInterpolatorChanged;
		}
		if (playbackOffsetInterpolator != null) {
			playbackOffsetInterpolator.ValueChanged -= OnOffsetChanged;
		}
		DestroyComponent();
	}

	void OnInterpolatorChanged (Interpolator i) {
		RefreshPlaying();
	}

	/// <summary>
	/// Sent only while a voice is held.
	/// </summary>
	void OnOffsetChanged (Interpolator i) {
		if (component != null) {
			component.SendComponentMessage("set-playback-offset", "float", i.NormalizedValue);
		}
	}

	public void WaitAtEnd (bool wait) {
		// Expects a voice to be held, as component is used directly.
		component.SendComponentMessage("wait-at-end", "float", wait ? 1 : 0);
	}
	
	private void RefreshPlaying () {
		// Until we support panning after the sound starts, we surround
		// the whole thing with checks on whether we're in-range.
		if (inRange && !playing
		    && (playInterpolator == null || playInterpolator.TargetValue != 0f)) {
			// With alwaysUseVoiceWhenInRange the voice came from EnteredRange; if the pool was
			// empty it is still null here, and nothing plays.
			if (!alwaysUseVoiceWhenInRange && component == null) {
				CreateComponent();
			}
			if (component == null) {
				return;
			}
			playing = true;
			// The fade is set to zero at once before the play bang, so the loop starts silent and
			// then ramps to 1 over fadeTime unless muted.
			component.SendComponentMessage("set-fade", "list", 0, 0);
			component.SendComponentMessage("play", "bang");
			if (!muted) {
				component.SendComponentMessage("set-fade", "list", 1, fadeTime);
			}
			// Clears any wait-at-end left on a reused voice each time playback starts.
			component.SendComponentMessage("wait-at-end", "float", 0);
			// Only in the editor, settings keep being resent while playing so inspector changes
			// are heard.
			if (Application.isEditor) {
				StartCoroutine(EditorLoop());
			}
		}
		// Once started, playing is true and the start conditions still hold, so this stop block
		// cannot fire in the same call.
		if (playing && (!inRange || (playInterpolator != null && playInterpolator.TargetValue == 0f))) {
			playing = false;
			float real_fade_time = differentFadeOutTime ? fadeOutTime : fadeTime;
			// Leaving range cuts the sound with a zero-length fade instead of fading out.
			if (!inRange) {
				real_fade_time = 0;
			}
			component.SendComponentMessage("set-fade", "list", 0, real_fade_time);
			// E.g. a fade of 10 ms gives a deadline of now + 0.01 + 0.1 = now + 0.11 s.
			dontDestroyComponentBeforeThisTime = Time.time + real_fade_time / 1000f + 0.1f;
		}
	}

	public void SetMuted (bool newMuted) {
		muted = newMuted;
		if (component) {
			// Muting and unmuting ramp over 50 ms.
			component.SendComponentMessage("set-fade", "list", muted ? 0 : 1, 50);
		}
	}


	private void CreateComponent () {
		// Only the stereo pool is used, even for mono samples; SampleMessage tells the voice which
		// kind it plays through set-stereo.
		component = SampleManager.Get().StereoLooperPool.Request();
		if (component != null) {
			Debug.Log("SampledSoundLooper got voice for " + this
			          + ", pool now has " + SampleManager.Get().StereoLooperPool.Count + " voices", this);
			// UpdatePosition is hooked only while a voice is held; DestroyComponent unhooks it.
			SceneManager.Instance.UpdateLate += UpdatePosition;
		} else {
			voiceFailed = true;
			voiceFailureLocation = transform.position;
			Debug.LogError("Out of stereo looper voices");
			return;
		}
		// Need to update the GamePd state each time the component is changed.
		RefreshValues();
	}
	
	private void DestroyComponent () {
		if (component != null) {
		
			component.Loadbang();
			SampleManager.Get().StereoLooperPool.Return(component);
			Debug.Log("SampledSoundLooper returned voice for " + this
			          + ", pool now has " + SampleManager.Get().StereoLooperPool.Count + " voices", this);
			SceneManager.Instance.UpdateLate -= UpdatePosition;
			component = null;
		}
	}
	

	/// <summary>
	/// Expects a voice to be held.
	/// </summary>
	public void SeekToStartMessage (GamePd.MessageAction action) {
		action(component.ComponentMessage("seek-to-start", "bang"));
	}
	
	public void SampleMessage (GamePd.MessageAction action, Sample s) {
		// Pushing any sample other than this looper's own stops EditorLoop, so the editor refresh
		// will not overwrite it.
		if (s != sample) {
			disableEditorRefreshing = true;
		}
		// Points the voice at the prepared sample component of s, preparing it first if needed;
		// set-stereo is 0 for mono.
		action(component.ComponentMessage("set-sample", "symbol", SampleManager.Get().GetSampleComponent(s).GetComponentName()));
		action(component.ComponentMessage("set-stereo", "float", s.mono ? 0 : 1));
		s.outputParams.OutputMessage(action, component);
		action(component.ComponentMessage("set-stretch", "float", s.stretch));
		action(component.ComponentMessage("use-global-tempo", "float", s.useGlobalTempo ? 1 : 0));
	}
	
	private void RefreshValues () {
		// Just keep everything up-to-date in the editor for now.
		SampleMessage(GamePd.SendPdMessage, sample);
		
		// Initialize the "rolloff type" and "pan amount" booleans.
		component.UseTransform(sample.outputParams.rolloff.maxDistance != 0f || sample.outputParams.panAmount != 0f);

	}
	
	IEnumerator EditorLoop (){
		// Ends once the voice is released, playback stops, or another sample has been pushed; each
		// wait is random between 0.2 and 0.3 s.
		while (component != null && playing && !disableEditorRefreshing) {
			RefreshValues();
			yield return new WaitForSeconds(.2f + UnityEngine.Random.value * 0.1f);
		}
	}
	
	void OnDrawGizmos () {
		if (component != null) {
			// Cosine of time pulses once per second, so the green channel swings between 0.6 and
			// 1.0.
			float oscillation = Mathf.Cos(Time.realtimeSinceStartup * 2f * Mathf.PI);
			Gizmos.color = new Color(0f, 0.8f + 0.2f * oscillation, 0f, 1f);
			Gizmos.DrawWireSphere(transform.position, sample.outputParams.rolloff.maxDistance);
		}
		// A red sphere marks where the pool was last found empty.
		if (voiceFailed) {
			float oscillation = Mathf.Cos(Time.realtimeSinceStartup * 2f * Mathf.PI);
			Gizmos.color = new Color(0.8f + 0.2f * oscillation, 0f, 0f, 1f);
			Gizmos.DrawWireSphere(voiceFailureLocation, sample.outputParams.rolloff.maxDistance);
		}
	}
	
	void OnDrawGizmosSelected() {
		if (sample != null && sample.outputParams.rolloff.maxDistance > 0f) {
			Gizmos.color = new Color(1f, 0f, 0f, 1f);
			Gizmos.DrawWireSphere(transform.position, sample.outputParams.rolloff.maxDistance);
		}
	}
}
