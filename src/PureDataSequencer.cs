// A step sequencer on the patches' global tempo: a C# clock steps it on a grid of sixteenth notes
// while the global tempo plays (play-global-tempo), from the bar that global-tempo-snap-to-bar starts.
using System;
using System.Collections.Generic;
using UnityEngine;

public class PureDataSequencer : MonoBehaviour {
	public delegate void StepChangedHandler(PureDataSequencer sequencer, int step);
	public event StepChangedHandler StepChanged;

	/// <summary>
	/// The global tempo; nothing in the game sets it, so it is Sequencer's 120. A step lasts a
	/// sixteenth note times the divisor, and every sequencer steps on the same grid of Time.time,
	/// counted from the bar's start.
	/// </summary>
	private const float bpm = 120;

	private SynthNode node;
	private List<Action>[] steps = new List<Action>[0];
	private int tempoDivisor = 1, nextStep, loopStart, loopEnd;
	private bool beamActivation, nodeActivation, resetOnPlay, updateLate, playing, running, tempoPlaying, onBar;
	private long lastTick;
	private float barTime;

	public int StepCount {
		get { return steps.Length; }
		set {
			steps = new List<Action>[value];
			for (int i = 0; i < value; i++) {
				steps[i] = new List<Action>();
			}
			nextStep = loopStart = 0;
			loopEnd = value;
		}
	}

	/// <summary>
	/// Receives the global tempo's messages.
	/// </summary>
	void Awake() {
		PdEngine.Bind("global-tempo-snap-to-bar", SnapToBar);
		PdEngine.Bind("play-global-tempo", PlayGlobalTempo);
	}

	void OnDestroy() {
		PdEngine.Unbind("global-tempo-snap-to-bar", SnapToBar);
		PdEngine.Unbind("play-global-tempo", PlayGlobalTempo);
	}

	/// <summary>
	/// The bar starts now; its first tick plays at once if the sequencer runs.
	/// </summary>
	private void SnapToBar(object[] args) {
		barTime = Time.time;
		onBar = true;
	}

	private void PlayGlobalTempo(object[] args) {
		tempoPlaying = (float)args[0] != 0;
	}

	/// <summary>
	/// The node (null for none) takes the node messages and, if asked, gates playing.
	/// </summary>
	public void Initialize(SynthNode node) {
		this.node = node;
	}

	public void SetTempoDivisor(int divisor) {
		tempoDivisor = divisor;
		lastTick = Tick();
	}

	/// <summary>
	/// Plays only while the node receives a beam.
	/// </summary>
	public void UseBeamActivation(bool use) {
		beamActivation = use;
	}

	/// <summary>
	/// Plays only while the node is active.
	/// </summary>
	public void UseNodeActivation(bool use) {
		nodeActivation = use;
	}

	/// <summary>
	/// Each start, from Play or an activation, begins at the loop start; otherwise it resumes.
	/// </summary>
	public void ResetOnPlay(bool reset) {
		resetOnPlay = reset;
	}

	/// <summary>
	/// Steps in LateUpdate, after the frame's Updates, instead of in Update.
	/// </summary>
	public void SetUpdateLate(bool late) {
		updateLate = late;
	}

	public void Play() {
		playing = true;
	}

	public void Clear() {
		foreach (List<Action> step in steps) {
			step.Clear();
		}
	}

	/// <summary>
	/// The step plays on the next tick.
	/// </summary>
	public void SeekTo(int step) {
		nextStep = step;
	}

	public void SetLoop(int start, int endExclusive) {
		loopStart = start;
		loopEnd = endExclusive;
	}

	public void AddMessage(int step, GamePd.Message message) {
		steps[step].Add(() => GamePd.SendPdMessage(message));
	}

	public void AddNodeModulationMessage(int step, SynthParams p) {
		steps[step].Add(() => node.Modulate(p));
	}

	public void AddNodeTriggerMessage(int step) {
		steps[step].Add(() => node.Trigger());
	}

	public void AddNodeOutputMessage(int step, int output, bool on) {
		steps[step].Add(() => node.SetOutputActive(output, on));
	}

	private long Tick() {
		return (long)((Time.time - barTime) * bpm * 4 / 60 / tempoDivisor);
	}

	void Update() {
		if (!updateLate) {
			Clock();
		}
	}

	void LateUpdate() {
		if (updateLate) {
			Clock();
		}
	}

	/// <summary>
	/// A start waits for the next tick, but the bar's start plays at once; ticks missed in a long
	/// frame are all played.
	/// </summary>
	private void Clock() {
		bool wasRunning = running;
		running = playing && tempoPlaying && (!beamActivation || node.IsReceiving()) && (!nodeActivation || node.IsActive());
		if (running && !wasRunning) {
			lastTick = Tick();
			if (resetOnPlay) {
				nextStep = loopStart;
			}
		}
		if (running && onBar) {
			lastTick = -1;
		}
		onBar = false;
		for (long tick = Tick(); running && lastTick < tick; lastTick++) {
			PlayStep();
		}
	}

	/// <summary>
	/// A step's engine messages reach the engine as one block. After the loop's last step, or a
	/// step past it, comes the loop start.
	/// </summary>
	private void PlayStep() {
		int step = nextStep;
		nextStep = step + 1 >= loopEnd || step + 1 >= steps.Length ? loopStart : step + 1;
		GamePd.BeginAtomicMessageBlock();
		foreach (Action message in steps[step]) {
			message();
		}
		GamePd.EndAtomicMessageBlock();
		if (StepChanged != null) {
			StepChanged(this, step);
		}
	}
}
