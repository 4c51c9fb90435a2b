// The studio: a pad synth played by a step grid (a SequencerState shown on a SequencerButtonGrid) through
// SequencedModulation, a speed control, a playback bar over the grid's steps, and the synth's control panel.
using System.Collections.Generic;
using System.Linq;
using TelmeDor.TransitionControls;
using UnityEngine;

public static partial class Scene
{
	public static SequencerState padPattern;
	public static SequencerButtonGrid padButtons;
	public static SequencedModulation padSequence;
	public static SequencerPlaybackBar playbackBar;
	public static SynthInstrumentControlPanel padPanel;
	public static Interpolator padScroll, padSpeed, padRestore;
	public static ModControl padCutoff, padResonance;
	static GameObject studioPrefabs;
	static int studioStep = -1, studioMark;
	static string studioSent = "";

	static partial void BuildStudio()
	{
		MakeStudio();
		int[,] on = { { 0, 0 }, { 4, 1 }, { 8, 2 }, { 10, 0 }, { 12, 1 } };
		for (int i = 0; i < on.GetLength(0); i++) padPattern.SetState(on[i, 0], on[i, 1], 1);
	}

	/// <summary>The studio's objects; it needs the Audio part's objects and Settings.</summary>
	public static void MakeStudio()
	{
		var studio = Node("Studio").transform;
		padPattern = Add<SequencerState>(Node("PadPattern", studio), s => s.RowCount = 3);
		var pad = Node("PadSynth", studio, new Vector3(0, 1, 4));
		Add<SynthNode>(pad);
		var instrument = Add<SynthInstrument>(pad);
		Add<SynthSource>(pad, s => s.instrument = instrument);
		padSequence = Add<SequencedModulation>(pad, m => {
			m.buttonStateGrid = padPattern;
			m.playOnStart = true;
			foreach (int note in new[] { 60, 64, 67 }) m.notes.Add(new SynthParams(note, SynthParams.WaveShape.Any, 0, 0));
		});
		padSpeed = Value("PadSpeed", studio);
		Add<SequencerSpeedControl>(pad, c => { c.interpolator = padSpeed; c.sequencer = padSequence; c.tempoDivisors = new List<int> { 1, 2 }; });

		padScroll = Value("PadScroll", studio);
		var button = StudioPrefab("StepButton", "EdgePulse");
		Add<Interpolator>(button);
		padButtons = Add<SequencerButtonGrid>(Node("PadButtons", studio, new Vector3(0, 1, 3)), g => {
			g.buttonPrefab = button;
			g.buttonStateGrid = padPattern;
			g.displayedSteps = 8;
			g.stepScrollInterpolator = padScroll;
			g.hiddenRows = new List<bool>();
			g.stepsLeftInterpolators = new List<Interpolator>();
		});
		playbackBar = Add<SequencerPlaybackBar>(Node("PlaybackBar", studio, new Vector3(0, 1, 2.5f)), b => {
			b.buttonPrefab = StudioPrefab("BarButton", "PlayInterpolator", "SeekInterpolator", "LoopLengthInterpolator",
				"LoopLengthIsSlidingInterpolator", "LoopStartIndicator", "LoopMiddleIndicator", "LoopEndIndicator");
			b.sequencers = new List<SequencedModulation> { padSequence };
			b.loopSequencers = new List<SequencedSamples>();
			b.stepScrollInterpolator = padScroll;
		});

		var panel = Node("PadPanel", studio);
		padCutoff = Control("Cutoff", panel.transform, 0.5f);
		padResonance = Control("Resonance", panel.transform, 0.2f);
		padRestore = Value("RestoreDefaults", panel.transform);
		padPanel = Add<SynthInstrumentControlPanel>(panel, p => {
			p.settings = new List<SynthInstrumentControlPanel.Setting> {
				new SynthInstrumentControlPanel.Setting { name = "set-cutoff", control = padCutoff },
				new SynthInstrumentControlPanel.Setting { name = "set-resonance", control = padResonance } };
			p.nodes = new List<SynthNode> { pad.GetComponent<SynthNode>() };
			p.restoreDefaultsInterpolator = padRestore;
		});

		studioStep = -1;
		studioMark = PdEngine.Messages.Count;
		padPattern.StepChanged += (s, step) => {
			var m = PdEngine.Messages;
			bool on = Enumerable.Range(0, s.RowCount).Any(r => s.GetState(step, r) != 0);
			studioSent = on && m.Count > studioMark ? string.Join(" | ", m.Skip(studioMark).Where(x => x.Block == m[m.Count - 1].Block).Select(x => x.ToString()).ToArray()) : "nothing";
			studioMark = m.Count;
			studioStep = step;
		};
	}

	static ModControl Control(string name, Transform panel, float value)
	{
		var i = Value(name, panel, v => v.initialValue = value);
		return Add<ModControl>(i.gameObject, c => { c.interpolator = i; c.defaultValue = value; });
	}

	// A prefab: an object kept out of the scene, copied by Instantiate, with an Interpolator on each named child.
	static GameObject StudioPrefab(string name, params string[] children)
	{
		if (studioPrefabs == null) { studioPrefabs = new GameObject("StudioPrefabs"); studioPrefabs.SetActive(false); }
		var p = Node(name, studioPrefabs.transform);
		foreach (var c in children) Value(c, p.transform);
		return p;
	}

	/// <summary>The interpolator of the grid button showing that cell (scrolled to 0), or of a playback bar button's named control.</summary>
	public static Interpolator PadButton(int step, int row) { return padButtons.transform.Cast<Transform>().ElementAt(step * padPattern.RowCount + row).GetComponent<Interpolator>(); }
	public static Interpolator BarControl(int button, string name) { return playbackBar.transform.Cast<Transform>().ElementAt(button).Find(name).GetComponent<Interpolator>(); }

	static partial void StudioStatus(List<string> parts)
	{
		if (padPattern == null) return;
		var rows = Enumerable.Range(0, padPattern.RowCount).Select(r => new string(Enumerable.Range(0, padPattern.StepCount).Select(s => padPattern.GetState(s, r) != 0 ? 'x' : '.').ToArray()));
		var bar = playbackBar.transform.Cast<Transform>().Select(b => BarTarget(b, "PlayInterpolator") ? 'P' : BarTarget(b, "LoopMiddleIndicator") ? '=' : '-');
		parts.Add("studio step " + studioStep + " of " + string.Join("/", rows.ToArray()) + ", bar " + new string(bar.ToArray()) + ", sent " + studioSent);
	}

	static bool BarTarget(Transform b, string name) { return b.Find(name).GetComponent<Interpolator>().TargetValue == 1; }
}
