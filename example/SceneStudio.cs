// The studio: a pad synth played by a step grid (a SequencerState shown on a SequencerButtonGrid) through
// SequencedModulation, a speed control, a playback bar over the grid's steps, and the synth's control panel. The panel
// stands above the grid at eye height (z 4), touched with the crosshair from z 2 straight ahead: Cutoff (x -1.25) and
// Resonance (-0.95) dragged sideways with Interact held and Mouse X, RestoreDefaults (-0.65) clicked; the simple/advanced
// switch (0.65) and the songs' buttons SaveSong (0.95) and LoadSong (1.25), which open the save and load menus.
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
	public static SynthInstrumentControlPanel padPanel, padPanelAdvanced;
	public static SynthInstrumentControlPanelSwitcher padSwitcher;
	public static Interpolator padScroll, padSpeed, padRestore, padAdvancedUnlocked;
	public static ModControl padCutoff, padResonance, padAttack, padRelease;
	public static SongSaveLoadTrigger saveSong, loadSong;
	static GameObject studioPrefabs;
	static int studioStep = -1, studioMark;
	static string studioSent = "";

	static partial void BuildStudio()
	{
		MakeStudio();
		int[,] on = { { 0, 0 }, { 4, 1 }, { 8, 2 }, { 10, 0 }, { 12, 1 } };
		for (int i = 0; i < on.GetLength(0); i++) padPattern.SetState(on[i, 0], on[i, 1], 1);
		MakeStudioSongs();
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

		// The panel stands above the grid, left of the way ahead: Cutoff, Resonance and RestoreDefaults at x -1.25, -0.95 and
		// -0.65 at eye height (z 4), the advanced panel's Attack and Release a row above them; to their right of the way, the
		// simple/advanced switch at x 0.65, which turns the panel advanced only once the advanced synths are unlocked.
		var panel = Node("PadPanel", studio, new Vector3(-0.95f, 1.7f, 4));
		padCutoff = Control("Cutoff", panel.transform, 0.5f, -0.3f);
		padResonance = Control("Resonance", panel.transform, 0.2f, 0);
		padRestore = Touch(Value("RestoreDefaults", panel.transform), new Vector3(0.3f, 0, 0), false);
		var advanced = Node("PadPanelAdvanced", studio, new Vector3(-0.95f, 2.05f, 4));
		padAttack = Control("Attack", advanced.transform, 0.1f, -0.3f);
		padRelease = Control("Release", advanced.transform, 0.3f, 0);
		padAdvancedUnlocked = Value("AdvancedSynthsUnlocked", studio);
		var switchButton = Touch(Value("PadPanelSwitch", studio), new Vector3(0.65f, 1.7f, 4), false);
		padSwitcher = Add<SynthInstrumentControlPanelSwitcher>(switchButton.gameObject, s => {
			s.controlTypeInterpolator = Value("ControlType", s.transform);
			s.simpleControlsInterpolator = Value("Simple", s.transform, i => i.initialValue = 1);
			s.advancedControlsInterpolator = Value("Advanced", s.transform);
		});
		Add<CombinedInterpolation>(switchButton.gameObject, c => { c.inputs.AddRange(new[] { switchButton, padAdvancedUnlocked }); c.outputs.Add(padSwitcher.controlTypeInterpolator); c.combinationType = CombinedInterpolation.CombinationType.Min; });
		padPanel = Panel(panel, pad, padSwitcher.simpleControlsInterpolator, padRestore, "set-cutoff", padCutoff, "set-resonance", padResonance);
		padPanelAdvanced = Panel(advanced, pad, padSwitcher.advancedControlsInterpolator, null, "set-attack", padAttack, "set-release", padRelease);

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

	static ModControl Control(string name, Transform panel, float value, float x)
	{
		var i = Touch(Value(name, panel, v => v.initialValue = value), new Vector3(x, 0, 0), true);
		return Add<ModControl>(i.gameObject, c => { c.interpolator = i; c.defaultValue = value; });
	}

	// A panel of two settings sent to the pad's instrument while its interpolator is up.
	static SynthInstrumentControlPanel Panel(GameObject panel, GameObject pad, Interpolator active, Interpolator restore, string a, ModControl controlA, string b, ModControl controlB)
	{
		return Add<SynthInstrumentControlPanel>(panel, p => {
			p.settings = new List<SynthInstrumentControlPanel.Setting> {
				new SynthInstrumentControlPanel.Setting { name = a, control = controlA },
				new SynthInstrumentControlPanel.Setting { name = b, control = controlB } };
			p.nodes = new List<SynthNode> { pad.GetComponent<SynthNode>() };
			p.activeInterpolator = active;
			p.restoreDefaultsInterpolator = restore;
		});
	}

	/// <summary>A studio control that the crosshair touches, a small box at that place: slid sideways over its range
	/// (0 to 1), or clicked to step it.</summary>
	static Interpolator Touch(Interpolator i, Vector3 at, bool slide)
	{
		i.transform.localPosition = at;
		Add<BoxCollider>(i.gameObject, b => b.size = new Vector3(0.25f, 0.25f, 0.05f));
		if (slide) Add<SlideInterpolation>(i.gameObject, c => { c.interpolators.Add(i); c.steps = 1; });
		else Add<ClickInterpolation>(i.gameObject, c => c.interpolators.Add(i));
		return i;
	}

	/// <summary>The panels' settings, the switch and the advanced synths' unlock in the world's save, the advanced synths
	/// among what Unlock all unlocks, and the songs: the grid's pattern saved and loaded through two world buttons right
	/// of the switch, SaveSong and LoadSong (x 0.95 and 1.25 at eye height, z 4). Needs the Saves and Menus parts.</summary>
	static void MakeStudioSongs()
	{
		foreach (var c in new SavableComponent[] { padPanel, padPanelAdvanced, padSwitcher.GetComponent<Interpolator>(), padAdvancedUnlocked })
			world.objectsToSave.Add(new SaveGroup.SaveObject { name = c.name, component = c });
		if (unlockAll != null) unlockAll.unlockInterpolators.Add(padAdvancedUnlocked);
		var studio = padPattern.transform.parent;
		// The trigger reads the switchers of the studio's three instrument panels; this studio has the pad's alone.
		var switchers = Enumerable.Repeat(padSwitcher, 3).ToList();
		saveSong = MakeSongTrigger(SongSaveLoadTrigger.Type.Save, Touch(Value("SaveSong", studio), new Vector3(0.95f, 1.7f, 4), false), padPattern, switchers, padAdvancedUnlocked, buttonPrefab);
		loadSong = MakeSongTrigger(SongSaveLoadTrigger.Type.Load, Touch(Value("LoadSong", studio), new Vector3(1.25f, 1.7f, 4), false), padPattern, switchers, padAdvancedUnlocked, buttonPrefab);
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
		PanelStatus(parts);
	}

	// The pad's node on or off, the panel up (and whether advanced is unlocked), each control's value and the last value
	// sent to the pad's instrument, and the songs' menus: the one open, the name in it, OK clickable and the list.
	static void PanelStatus(List<string> parts)
	{
		var node = padSequence.GetComponent<SynthNode>();
		var f = System.Globalization.CultureInfo.InvariantCulture;
		System.Func<ModControl, string> control = c => {
			var sent = node.GetInstrument() == null ? null : PdEngine.Sent(node.GetInstrument().GetComponent().GetComponentName() + "-set-" + c.name.ToLower()).LastOrDefault();
			return " " + c.name.ToLower() + " " + c.Value.ToString("0.00", f) + " sent " + (sent == null ? "-" : ((float)sent.Args[0]).ToString("0.00", f));
		};
		parts.Add("pad " + (node.IsActive() ? "on" : "off") + ", panel " + (padSwitcher.UseAdvancedControls ? "advanced" : "simple") + (padAdvancedUnlocked.TargetValue == 1 ? "" : " (advanced locked)")
			+ ":" + string.Join(",", new[] { padCutoff, padResonance, padAttack, padRelease }.Select(control).ToArray()));
		if (saveSong == null) return;
		var open = new[] { saveSong, loadSong }.Select(t => t.saveLoadMenu.GetComponent<MenuFile>()).FirstOrDefault(m => m.thisMenu.IsOpen);
		if (open != null)
			parts.Add(string.Format("songs: {0} open, name '{1}', OK {2}, list [{3}]", open.name, open.fileList.Filename, open.okWidget.ClickableInterpolator.TargetValue,
				(open.fileList.listMesh.text ?? "").TrimEnd('\n').Replace("\n", ", ")));
	}

	static bool BarTarget(Transform b, string name) { return b.Find(name).GetComponent<Interpolator>().TargetValue == 1; }
}
