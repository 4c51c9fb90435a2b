/*
 * One pooled voice that wraps a Pd one-shot abstraction. Initialize creates the mono or stereo
 * abstraction and registers a "stopped" callback from Pd. Play sends the sample, speed and output
 * settings, then a play bang. When Pd reports stopped, OnStopped drops the follow target, turns
 * off transform use, and raises Stopped so the owner can return the voice to its pool.
 */
using System;
using UnityEngine;

[Serializable]
public class SampledSoundVoice : MonoBehaviour {
	private GamePdComponent component;

	private Transform target = null;
	
	/// <summary>
	/// The position is snapped at once so the sound starts where the target is; Update then follows
	/// it each frame.
	/// </summary>
	public void SetTarget(Transform target) {
		this.target = target;
		transform.position = target.position;
		component.UseTransform(true);
		component.SnapTransform();
	}
	
	/// <summary>
	/// The play bang is sent last so every setting is in place before playback starts.
	/// </summary>
	public void PlayMessage(GamePd.MessageAction action, Sample sample) {
		action(component.ComponentMessage("set-sample", "symbol", SampleManager.Get().GetSampleComponent(sample).GetComponentName()));
		
		action(component.ComponentMessage("set-speed", "float", sample.speed));
		action(component.ComponentMessage("set-speed-variation", "float", sample.speedVariation));
		
		sample.outputParams.OutputMessage(action, component);

		action(component.ComponentMessage("play", "bang"));
	}
	
	public void Play (Sample sample) {
		 PlayMessage(GamePd.SendPdMessage, sample);
	}

	public delegate void StoppedEventHandler(SampledSoundVoice voice);
	public event StoppedEventHandler Stopped;

	public void Initialize (bool mono) {
		component = gameObject.AddComponent<GamePdComponent>();
		component.AddMethod("stopped", OnStopped);
		component.Create(mono ? "one-shot-mono~" : "one-shot-stereo~");
	}

	void OnDestroy () {
		if (component != null) {
			Destroy(component);
		}
	}

	void Update () {
		if (target != null) {
			transform.position = target.position;
		}
	}

	public void Stop (float fadeTimeMs) {
		// The float argument is the fade time in milliseconds.
		component.SendComponentMessage("stop", "float", fadeTimeMs);
	}


	/// <summary>
	/// Called from Pd through the "stopped" method registered in Initialize; resetting here keeps a
	/// reused voice from following an old target.
	/// </summary>
	void OnStopped () {
		component.UseTransform(false);
		target = null;
		if (Stopped != null) {
			Stopped(this);
		}
	}
}
