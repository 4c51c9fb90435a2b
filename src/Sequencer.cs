/*
 * Step sequencer that schedules clips ahead of time against a looping one-second clip used as a
 * sample clock. Each Update adds the clock samples that have passed. For every step due within
 * LATENCY, it plays each enabled note on the next pooled source, with a delay so the note starts
 * on the step boundary, and then moves to the next step. Each step lasts a quarter of a beat at
 * bpm. Start must create the clock and the pool before Play is called.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Sequencer : MonoBehaviour {
	[System.Serializable]
	public class Note {
		public delegate void Action();

		public Note (AudioClip clip, Vector3 position, Action action) {
			this.on = true;
			this.clip = clip;
			this.position = position;
			this.action = action;
		}

		public Note (Action action) : this (null, Vector3.zero, action) {
		}

		public bool on;
		public AudioClip clip;
		public Vector3 position;
		public Action action;
	}

	public List<Note>[] notes = new List<Note>[0];
	public float bpm = 120;
	public int polyphony = 10;
	public float volume = 1;

	public AudioSource audioSourcePrefab;
	public AudioClip oneSecondClip;

	private GameObject[] pool;
	private int nextSource = 0;
	private AudioSource clock;

	GameObject GetNextSource () {
		GameObject result = pool[nextSource];
		// Sources are used round robin, so with polyphony 10 the eleventh note reuses source 0
		// even if it is still playing.
		nextSource = (nextSource + 1) % pool.Length;
		return result;
	}

	int GetBeatSamples () {
		// One step is 15 / bpm seconds of clock samples; at 120 bpm with a 44100-sample clip, that
		// is 0.125 * 44100 = 5512 samples.
		return (int)((60.0 / 4.0) / Mathf.Max (bpm, 1) * oneSecondClip.samples);
	}

	int lastClockTime = 0;
	int GetDeltaSamples () {
		int now = clock.audio.timeSamples;
		// if we just looped, wrap around one second
		if (now < lastClockTime) {
			lastClockTime -= oneSecondClip.samples;
		}
		int result = now - lastClockTime;
		lastClockTime = now;
		return result;
	}

	void ResetClockTime () {
		lastClockTime = clock.audio.timeSamples;
	}

	const float LATENCY = 0.250f;
	int sampleTimeElapsed;
	int nextNoteIndex;
	bool playing = false;
	void Update () {
		if (playing) {
			this.sampleTimeElapsed += GetDeltaSamples ();

			int latency = (int)(LATENCY * oneSecondClip.samples);
			// sampleTimeElapsed counts samples since the current step began; the loop runs while
			// the next step boundary is at most LATENCY away, which can fire several steps in one
			// frame.
			while (GetBeatSamples () - this.sampleTimeElapsed <= latency) {
				foreach (Note note in notes[nextNoteIndex]) {
					if (note.on) {
						GameObject go = GetNextSource ();
						go.audio.clip = note.clip;
						go.transform.localPosition = note.position;

						this.sampleTimeElapsed += GetDeltaSamples ();
						// The delay is the number of samples left until the step boundary, clamped
						// to 0 if the boundary has already passed.
						ulong delay = (ulong)System.Math.Max (0, GetBeatSamples () - this.sampleTimeElapsed);
						go.audio.Play (delay);

						if (note.action != null) {
							StartCoroutine (this.QueueAction (note.action, GetBeatSamples () - this.sampleTimeElapsed));
						}
					}
				}
				// The count moves on by one step length, and the remainder carries over so step
				// timing does not drift.
				this.sampleTimeElapsed -= GetBeatSamples ();
				nextNoteIndex = (nextNoteIndex + 1) % notes.Length;
			}
		}
	}

	IEnumerator QueueAction (Note.Action action, int sampleTime) {
		// Converts samples to seconds by treating the clock clip as exactly one second long.
		yield return new WaitForSeconds ((float)sampleTime / oneSecondClip.samples);
		action ();
	}

	public void Play () {
		ResetClockTime ();

		this.sampleTimeElapsed = 0;
		this.nextNoteIndex = 0;
		playing = true;
	}

	public void Stop () {
		playing = false;
	}

	void Start () {
		GameObject clockGO = new GameObject (this.name + ".clock");
		clockGO.transform.parent = this.transform;
		clock = clockGO.AddComponent<AudioSource> ();
		clock.clip = oneSecondClip;
		clock.loop = true;
		clock.Play ();

		pool = new GameObject[polyphony];
		for (int i = 0; i < polyphony; i++) {
			pool[i] = ((AudioSource)Instantiate (audioSourcePrefab)).gameObject;
			pool[i].name = this.name + ".pool[" + i + "]";
			pool[i].transform.parent = this.transform;
		}
	}
}
