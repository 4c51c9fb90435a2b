// The studio: a pad synth played by a step grid (a SequencerState shown on a SequencerButtonGrid) through
// SequencedModulation, a speed control, a playback bar over the grid's steps, and the synth's control panel.
// It stands left of the player's way, facing it at z 3: the grid's 8 steps (x -6.8 to -1.2, one a 0.8) in rows at
// y 1.3, 1.6 and 1.9, each clicked on and off; the playback bar below (y 0.95: a click seeks to the step, a drag
// sideways sets a loop from it); the scroll bar under it (y 0.6, dragged sideways, 8 steps); at x -7.8 the grid's
// switch (y 1.75: pad notes, routes, drums) and the speed (y 0.65). Right of the way, the melody: its grid (x 1.2 to
// 6.8, 13 rows of a scale from y 0.5 to 2.9), at x 7.8 the instrument's switch (y 1.7) and the pattern's (y 0.6), and
// the paint pad above the grid (y 3.1 to 4.3; with the HUD open, held and dragged with the cursor). A zone behind the
// start (-3.5, 1, -3) plays the old sample sequencer while the player stands in it. The pad's pattern is kept in the
// world's save. The panel stands above the grid (y 2.4, z 3), touched with the crosshair from z -0.5 looking 11 degrees
// up ("axis Mouse Y 4" for 11 frames): Cutoff (x -2.65) and Resonance (-2.35) dragged sideways with Interact held and
// Mouse X, RestoreDefaults (-2.05) clicked; the simple/advanced switch (-1.75), the songs' buttons SaveSong (-1.45)
// and LoadSong (-1.15), and the synth's SaveSynth (-0.85) and LoadSynth (-0.55), which open the save and load menus.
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
	public static SongSaveLoadMenu saveSynth, loadSynth;
	public static SequencerState routePattern, drumPattern;
	public static SequencerState[] melodies;
	public static SequencerButtonGrid melodyButtons;
	public static SequencedSamples drums;
	public static Sequencer sampleSequencer;
	public static Interpolator gridSelect, instrument, pattern;
	public static SynthNode padRouter;
	static SequencerStateTextureRenderer[] melodyTextures;
	static GameObject studioPrefabs;
	static int studioStep = -1, studioMark, sampleSequencerStep = -1;
	static string studioSent = "";
	static Dictionary<string, char[]> stepsSent = new Dictionary<string, char[]>();
	static Dictionary<SequencerState, int> stepsPlayed = new Dictionary<SequencerState, int>();

	static partial void BuildStudio()
	{
		MakeStudio();
		int[,] on = { { 0, 0 }, { 4, 1 }, { 8, 2 }, { 10, 0 }, { 12, 1 } };
		for (int i = 0; i < on.GetLength(0); i++) padPattern.SetState(on[i, 0], on[i, 1], 1);
		world.objectsToSave.Add(new SaveGroup.SaveObject { name = padPattern.name, component = padPattern });
		MakeSequencers();
		MakeStudioSongs();
	}

	/// <summary>The studio's other sequencers, beside the pad's (MakeStudio first; needs the player and the synth network):
	/// routes and drums on the pad's grid, the melody's instruments and the old sample sequencer.</summary>
	public static void MakeSequencers()
	{
		var studio = padPattern.transform.parent;
		// The row of the note that each step triggered on the pad (the note the pad's signal then carries), and the
		// verifier's message of each step: 1 where the pattern matches its tune there.
		var node = padSequence.GetComponent<SynthNode>();
		WatchSteps("heard", padPattern, sent => !sent.Any(x => x.Receiver == node.GetInstrument().GetComponent().GetComponentName() + "-trigger") ? '.'
			: (char)('0' + padSequence.notes.FindIndex(n => n.midiNote == node.GetOutputSignal().midiNote)));
		WatchSteps("verify", padPattern, sent => sent.Where(x => x.Receiver == padSequence.verifier.receiver).Select(x => System.Convert.ToSingle(x.Args[1]) == 1 ? '1' : '0').DefaultIfEmpty('.').First());
		// Routes: the pad's signal goes on to a router, whose pattern turns each of its three outputs on or off per step.
		routePattern = Add<SequencerState>(Node("RoutePattern", studio), s => s.RowCount = 3);
		padRouter = Add<SynthNode>(Node("PadRouter", studio, new Vector3(-4, 1, 6)));
		for (int i = 0; i < 3; i++) padRouter.outputs.Add(Add<SynthNode>(Node("Route" + i, studio, new Vector3(-6 + 2 * i, 1, 8))));
		node.outputs.Add(padRouter);
		Add<SequencedRedirection>(padRouter.gameObject, r => { r.buttonStateGrid = routePattern; r.outputs = new List<SynthNode>(padRouter.outputs); r.playOnStart = true; });
		// The row of the output each step turned on (the first), or '.'.
		WatchSteps("routes", routePattern, sent => sent.Where(x => x.Selector == "set-connection-active" && System.Convert.ToInt32(x.Args[0]) == padRouter.GetIndex() && System.Convert.ToSingle(x.Args[2]) == 1)
			.Select(x => (char)('0' + padRouter.outputs.FindIndex(o => o.GetIndex() == System.Convert.ToInt32(x.Args[1])))).DefaultIfEmpty('.').First());

		// Drums: a sample played by each row that is on; the playback bar seeks and loops them with the pad.
		drumPattern = Add<SequencerState>(Node("DrumPattern", studio), s => s.RowCount = 3);
		var drumNode = Node("Drums", studio, new Vector3(-6, 0.5f, 5));
		Add<SynthNode>(drumNode);
		drums = Add<SequencedSamples>(drumNode, d => { d.buttonStateGrid = drumPattern; d.samples.Add(MakeSample("samples/drum.wav", 0.1f)); });
		playbackBar.loopSequencers.Add(drums);
		WatchSteps("drums", drumPattern, SamplePlayed(drums.samples));

		// The grid's switch shows (and the clicks edit) the pad's notes, the routes or the drums.
		gridSelect = Value("GridSelect", studio);
		MakeButton("GridSwitch", new Vector3(-7.8f, 1.75f, 3), gridSelect, Value("GridSwitchHover", studio)).steps = 3;
		Add<SequencerButtonGridSwitcher>(Node("GridSwitcher", studio), w => {
			w.buttonGrid = padButtons;
			w.patternInterpolators = new List<Interpolator> { gridSelect };
			w.instrumentPatternSets = new List<SequencerButtonGridSwitcher.InstrumentPatternSet> {
				new SequencerButtonGridSwitcher.InstrumentPatternSet { patterns = new List<SequencerState> { padPattern, routePattern, drumPattern } } };
		});
		MakeMelody(studio);

		// The old sample sequencer: its zone plays it while the player stands in it (Play and Stop, as the chime's zone plays the chime).
		var old = Node("SampleSequencer", null, new Vector3(-3.5f, 1.1f, -3));
		var tick = new AudioClip { samples = 4410 };
		sampleSequencer = Add<Sequencer>(old, q => {
			q.audioSourcePrefab = Add<AudioSource>(StudioPrefab("SequencerVoice"));
			q.oneSecondClip = new AudioClip { samples = 44100 };
			q.polyphony = 4;
			q.notes = Enumerable.Range(0, 16).Select(i => new List<Sequencer.Note>()).ToArray();
			for (int i = 0; i < 16; i += 4) { int step = i; q.notes[i].Add(new Sequencer.Note(tick, Vector3.zero, () => sampleSequencerStep = step)); }
		});
		var zone = Solid<BoxCollider>("Zone", Vector3.zero, new Vector3(2, 2, 2), true, old.transform).gameObject;
		zone.layer = LayerMask.NameToLayer("Ignore Raycast");
		Add<Subtrigger>(zone, t => { t.enterMessage = "Play"; t.exitMessage = "Stop"; });
	}

	/// <summary>The melody: three instruments, each with two patterns of 128 rows (a row a MIDI note), shown on one grid in
	/// the instrument's scale (13 rows), each drawn into a texture; a pad paints the shown pattern; the first instrument's first
	/// pattern is played by pad-poly voices.</summary>
	static void MakeMelody(Transform studio)
	{
		instrument = Value("Instrument", studio);
		MakeButton("InstrumentSwitch", new Vector3(7.8f, 1.7f, 3), instrument, Value("InstrumentSwitchHover", studio)).steps = 3;
		pattern = Value("Pattern", studio);
		MakeButton("PatternSwitch", new Vector3(7.8f, 0.6f, 3), pattern, Value("PatternSwitchHover", studio));
		melodies = new SequencerState[6];
		melodyTextures = new SequencerStateTextureRenderer[6];
		for (int i = 0; i < 6; i++)
		{
			var m = melodies[i] = Add<SequencerState>(Node("Melody" + i / 2 + "ab"[i % 2], studio), s => s.RowCount = 128);
			var display = Node(m.name + "Display", studio, new Vector3(1.5f + i, 4.6f, 3));
			Add<Renderer>(display);
			melodyTextures[i] = Add<SequencerStateTextureRenderer>(display, t => { t.grid = m; t.applyToSelf = true; });
		}
		melodyButtons = Add<SequencerButtonGrid>(Node("MelodyButtons", studio, new Vector3(4, 1.7f, 3)), g => {
			g.buttonPrefab = StepButton("NoteButton", new Vector3(0.7f, 0.15f, 0.1f));
			g.rowDelta = new Vector3(0, 0.2f, 0);
			g.buttonStateGrid = melodies[0];
			g.displayedSteps = 8;
			g.displayedRows = 13;
			g.stepScrollInterpolator = padScroll;
			g.hiddenRows = new List<bool>();
			g.stepsLeftInterpolators = new List<Interpolator>();
		});
		Add<SequencerDisplayScaleSwitcher>(melodyButtons.gameObject, d => {
			d.instrumentInterpolator = instrument;
			d.buttonGrids = new List<SequencerButtonGrid> { melodyButtons };
			d.instrumentTextureRenderers = Enumerable.Range(0, 3).Select(i => new SequencerDisplayScaleSwitcher.InstrumentTextureRenderers {
				textureRenderers = new List<SequencerStateTextureRenderer> { melodyTextures[2 * i], melodyTextures[2 * i + 1] } }).ToList();
		});

		// The pad faces the player (turned about, as its x runs from its right edge); the cursor (HUD open) paints while held on it.
		var paint = Node("PaintPad", studio, new Vector3(4, 3.7f, 3));
		paint.transform.localRotation = Quaternion.Euler(0, 180, 0);
		paint.transform.localScale = new Vector3(3.2f, 1.2f, 1);
		Add<BoxCollider>(paint, b => b.size = new Vector3(1, 1, 0.01f));
		var pad = Add<XYPadInterpolation>(paint, p => { p.pressInterpolators.Add(Value("Press", paint.transform)); p.xInterpolators.Add(Value("X", paint.transform)); p.yInterpolators.Add(Value("Y", paint.transform)); });
		var input = Add<SequencerStateInput>(paint, n => { n.xYPad = pad; n.sequencerState = melodies[0]; n.gridForHiddenRows = melodyButtons; });
		Add<SequencerButtonGridSwitcher>(Node("MelodySwitcher", studio), w => {
			w.buttonGrid = melodyButtons;
			w.sequencerStateInput = input;
			w.instrumentInterpolator = instrument;
			w.patternInterpolators = new List<Interpolator> { pattern, pattern, pattern };
			w.instrumentPatternSets = Enumerable.Range(0, 3).Select(i => new SequencerButtonGridSwitcher.InstrumentPatternSet { patterns = new List<SequencerState> { melodies[2 * i], melodies[2 * i + 1] } }).ToList();
		});

		var pads = Node("Pads", studio, new Vector3(4, 1, 6));
		Add<SynthNode>(pads);
		var voices = Add<SequencedPadVoices>(pads, v => v.voiceNodes = Enumerable.Range(1, 2).Select(i => Instrument(Node("PadVoice" + i, studio, new Vector3(2 + 2 * i, 1, 8)))).ToList());
		Add<SequencedPads>(pads, p => { p.buttonStateGrid = melodies[0]; p.voices = voices; p.notes = Enumerable.Range(0, 128).ToList(); p.playOnStart = true; p.playOnBeam = false; });
		WatchSteps("pads", melodies[0], sent => {
			int n = sent.Count(x => x.Receiver == voices.GetGamePdComponent().GetComponentName() + "-play");
			return n == 0 ? '.' : (char)('0' + n);
		});
	}

	/// <summary>A synth node with its instrument, sounding on its own (a source).</summary>
	public static SynthNode Instrument(GameObject g)
	{
		var node = Add<SynthNode>(g);
		var instrument = Add<SynthInstrument>(g);
		Add<SynthSource>(g, s => s.instrument = instrument);
		return node;
	}

	/// <summary>Keeps under that name, for each step of the pattern, a character for what its last playing sent to the engine
	/// (the messages of the step's block, summed up by sent), and counts the steps the pattern's sequencer played.</summary>
	public static void WatchSteps(string name, SequencerState pattern, System.Func<IEnumerable<PdMessage>, char> sent)
	{
		int mark = PdEngine.Messages.Count;
		if (!stepsPlayed.ContainsKey(pattern)) { stepsPlayed[pattern] = 0; pattern.StepChanged += (s, step) => stepsPlayed[s]++; }
		pattern.StepChanged += (s, step) => {
			var m = PdEngine.Messages;
			char[] row;
			if (!stepsSent.TryGetValue(name, out row) || row.Length != s.StepCount) row = stepsSent[name] = Enumerable.Repeat('.', s.StepCount).ToArray();
			row[step] = sent(m.Skip(mark).Where(x => x.Block == m[m.Count - 1].Block).ToList());
			mark = m.Count;
		};
	}

	public static string StepsSent(string name)
	{
		char[] row;
		return stepsSent.TryGetValue(name, out row) ? new string(row) : "-";
	}

	/// <summary>Which of the samples the messages set a voice to (its number from 1), or '.'.</summary>
	public static System.Func<IEnumerable<PdMessage>, char> SamplePlayed(List<Sample> samples)
	{
		return sent => {
			var names = samples.Select(x => SampleManager.Get().GetSampleComponent(x).GetComponentName()).ToList();
			int i = sent.Where(x => x.Receiver.EndsWith("-set-sample")).Select(x => names.IndexOf(x.Args[0].ToString())).DefaultIfEmpty(-1).Max();
			return i < 0 ? '.' : (char)('1' + i);
		};
	}

	/// <summary>The studio's objects; it needs the Audio part's objects and Settings.</summary>
	public static void MakeStudio()
	{
		var studio = Node("Studio").transform;
		padPattern = Add<SequencerState>(Node("PadPattern", studio), s => s.RowCount = 3);
		var pad = Node("PadSynth", studio, new Vector3(0, 1, 4));
		Instrument(pad);
		padSequence = Add<SequencedModulation>(pad, m => {
			m.buttonStateGrid = padPattern;
			m.playOnStart = true;
			foreach (int note in new[] { 60, 64, 67 }) m.notes.Add(new SynthParams(note, SynthParams.WaveShape.Any, 0, 0));
			// The tune the pattern is checked against: a row for each step, or -1 for a rest.
			m.verifier = Add<SequenceVerifier>(pad, v => v.targetRows = new List<int> { 0, -1, -1, -1, 1, -1, -1, -1, 2, -1, -1, -1, 1, -1, -1, -1 });
		});
		padSpeed = Value("PadSpeed", studio);
		MakeButton("SpeedButton", new Vector3(-7.8f, 0.65f, 3), padSpeed, Value("SpeedHover", studio));
		Add<SequencerSpeedControl>(pad, c => { c.interpolator = padSpeed; c.sequencer = padSequence; c.tempoDivisors = new List<int> { 1, 2 }; });

		padScroll = Value("PadScroll", studio);
		padScroll.transform.localPosition = new Vector3(-4, 0.6f, 3);
		MakeSlider(padScroll.gameObject, new Vector3(6.4f, 0.2f, 0.1f), padScroll);
		padButtons = Add<SequencerButtonGrid>(Node("PadButtons", studio, new Vector3(-4, 1.6f, 3)), g => {
			g.buttonPrefab = StepButton("StepButton", new Vector3(0.7f, 0.25f, 0.1f));
			g.rowDelta = new Vector3(0, 0.3f, 0);
			g.buttonStateGrid = padPattern;
			g.displayedSteps = 8;
			g.stepScrollInterpolator = padScroll;
			g.hiddenRows = new List<bool>();
			g.stepsLeftInterpolators = new List<Interpolator>();
		});
		var bar = StudioPrefab("BarButton", "PlayInterpolator", "SeekInterpolator", "LoopLengthInterpolator",
			"LoopLengthIsSlidingInterpolator", "LoopStartIndicator", "LoopMiddleIndicator", "LoopEndIndicator");
		// A click (released before the drag's threshold) seeks once its quick press ends; a drag sideways sets the loop's
		// length, taken when released.
		BarChild(bar, "SeekInterpolator").time = 0.1f;
		MakeSlider(bar, new Vector3(0.7f, 0.2f, 0.1f), BarChild(bar, "LoopLengthInterpolator"), 8, s => {
			s.slideThreshold = 10;
			s.isSlidingInterpolators.Add(BarChild(bar, "LoopLengthIsSlidingInterpolator"));
			s.releaseEarlyInterpolators.Add(BarChild(bar, "SeekInterpolator"));
		});
		playbackBar = Add<SequencerPlaybackBar>(Node("PlaybackBar", studio, new Vector3(-4, 0.95f, 3)), b => {
			b.buttonPrefab = bar;
			b.sequencers = new List<SequencedModulation> { padSequence };
			b.loopSequencers = new List<SequencedSamples>();
			b.stepScrollInterpolator = padScroll;
		});

		// The panel stands above the grid (y 2.4, z 3): Cutoff, Resonance and RestoreDefaults at x -2.65, -2.35 and -2.05,
		// the advanced panel's Attack and Release a row above them; to their right the simple/advanced switch at x -1.75,
		// which turns the panel advanced only once the advanced synths are unlocked.
		var panel = Node("PadPanel", studio, new Vector3(-2.35f, 2.4f, 3));
		padCutoff = Control("Cutoff", panel.transform, 0.5f, -0.3f);
		padResonance = Control("Resonance", panel.transform, 0.2f, 0);
		padRestore = Touch(Value("RestoreDefaults", panel.transform), new Vector3(0.3f, 0, 0), false);
		var advanced = Node("PadPanelAdvanced", studio, new Vector3(-2.35f, 2.75f, 3));
		padAttack = Control("Attack", advanced.transform, 0.1f, -0.3f);
		padRelease = Control("Release", advanced.transform, 0.3f, 0);
		padAdvancedUnlocked = Value("AdvancedSynthsUnlocked", studio);
		var switchButton = Touch(Value("PadPanelSwitch", studio), new Vector3(-1.75f, 2.4f, 3), false);
		padSwitcher = Add<SynthInstrumentControlPanelSwitcher>(switchButton.gameObject, s => {
			s.controlTypeInterpolator = Value("ControlType", s.transform);
			s.simpleControlsInterpolator = Value("Simple", s.transform, i => i.initialValue = 1);
			s.advancedControlsInterpolator = Value("Advanced", s.transform);
		});
		Add<CombinedInterpolation>(switchButton.gameObject, c => { c.inputs.AddRange(new[] { switchButton, padAdvancedUnlocked }); c.outputs.Add(padSwitcher.controlTypeInterpolator); c.combinationType = CombinedInterpolation.CombinationType.Min; });
		padPanel = Panel(panel, pad, padSwitcher.simpleControlsInterpolator, padRestore, "set-cutoff", padCutoff, "set-resonance", padResonance);
		padPanelAdvanced = Panel(advanced, pad, padSwitcher.advancedControlsInterpolator, null, "set-attack", padAttack, "set-release", padRelease);

		studioStep = -1;
		stepsSent.Clear();
		stepsPlayed.Clear();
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

	static Interpolator BarChild(GameObject bar, string name) { return bar.transform.Find(name).GetComponent<Interpolator>(); }

	/// <summary>A grid's button prefab: a box clicked through the states of its interpolator (the grid sets how many).</summary>
	static GameObject StepButton(string name, Vector3 size)
	{
		var button = StudioPrefab(name, "EdgePulse");
		var state = Add<Interpolator>(button);
		Add<BoxCollider>(button, b => b.size = size);
		Add<ClickInterpolation>(button, c => { c.interpolators = new List<Interpolator> { state }; c.hoverInterpolators = new List<Interpolator>(); c.steps = 0; });
		return button;
	}

	/// <summary>A box dragged sideways with the crosshair: value follows the drag in whole steps (0: as many as its length gives).</summary>
	public static SlideInterpolation MakeSlider(GameObject g, Vector3 size, Interpolator value, int steps = 0, System.Action<SlideInterpolation> set = null)
	{
		Add<BoxCollider>(g, b => b.size = size);
		return Add<SlideInterpolation>(g, s => {
			s.interpolators = new List<Interpolator> { value };
			s.hoverInterpolators = new List<Interpolator>();
			s.isSlidingInterpolators = new List<Interpolator>();
			s.releaseEarlyInterpolators = new List<Interpolator>();
			s.steps = steps;
			if (set != null) set(s);
		});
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

	/// <summary>The panels' settings, the switch and the advanced synths' unlock in the world's save, the advanced synths
	/// among what Unlock all unlocks, and the songs: the grid's pattern saved and loaded through two world buttons right
	/// of the switch, SaveSong and LoadSong (x -1.45 and -1.15 above the grid); beside them the panel's settings saved and
	/// loaded as a synth through SaveSynth and LoadSynth (x -0.85 and -0.55). Needs the Saves and Menus parts.</summary>
	static void MakeStudioSongs()
	{
		foreach (var c in new SavableComponent[] { padPanel, padPanelAdvanced, padSwitcher.GetComponent<Interpolator>(), padAdvancedUnlocked })
			world.objectsToSave.Add(new SaveGroup.SaveObject { name = c.name, component = c });
		if (unlockAll != null) unlockAll.unlockInterpolators.Add(padAdvancedUnlocked);
		var studio = padPattern.transform.parent;
		// The trigger reads the switchers of the studio's three instrument panels; this studio has the pad's alone.
		var switchers = Enumerable.Repeat(padSwitcher, 3).ToList();
		saveSong = MakeSongTrigger(SongSaveLoadTrigger.Type.Save, Touch(Value("SaveSong", studio), new Vector3(-1.45f, 2.4f, 3), false), padPattern, switchers, padAdvancedUnlocked, buttonPrefab);
		loadSong = MakeSongTrigger(SongSaveLoadTrigger.Type.Load, Touch(Value("LoadSong", studio), new Vector3(-1.15f, 2.4f, 3), false), padPattern, switchers, padAdvancedUnlocked, buttonPrefab);
		saveSynth = MakeSynthMenu(SongSaveLoadMenu.DialogType.Save, Touch(Value("SaveSynth", studio), new Vector3(-0.85f, 2.4f, 3), false), padPanel, buttonPrefab);
		loadSynth = MakeSynthMenu(SongSaveLoadMenu.DialogType.Load, Touch(Value("LoadSynth", studio), new Vector3(-0.55f, 2.4f, 3), false), padPanel, buttonPrefab);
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
		var bar = playbackBar.transform.Cast<Transform>().Select(b => BarTarget(b, "PlayInterpolator") ? 'P' : BarTarget(b, "LoopMiddleIndicator") ? '=' : '-');
		parts.Add("studio step " + studioStep + " of " + Rows(padPattern) + ", bar " + new string(bar.ToArray()) + ", sent " + studioSent);
		PanelStatus(parts);
		if (routePattern == null) return;
		// The shown grid's rows, what each step sent (verifier's match, drum sample, pad notes), the routes now on,
		// the melody shown (its visible rows, cells on, the texture's columns: lit texels each) and the old sequencer.
		var shown = melodyButtons.buttonStateGrid;
		var visible = Enumerable.Range(0, melodyButtons.hiddenRows.Count).Where(r => !melodyButtons.hiddenRows[r]).DefaultIfEmpty(-1).ToArray();
		var display = melodyTextures[System.Array.IndexOf(melodies, shown)].DisplayMaterial;
		var texture = display != null ? (Texture2D)display.mainTexture : null; // made in its Start
		var columns = texture == null ? (IEnumerable<char>)"-" : Enumerable.Range(0, 16).Select(x => Enumerable.Range(0, 16).Count(y => texture.GetPixel(x, y).a > 0)).Select(n => n == 0 ? '.' : (char)('0' + n % 10));
		var sources = sampleSequencer.transform.Cast<Transform>().Count(t => t.name.Contains(".pool[") && t.audio.isPlaying);
		parts.Add("sequencers: grid " + padButtons.buttonStateGrid.name + (padButtons.buttonStateGrid != padPattern ? " " + Rows(padButtons.buttonStateGrid) : "")
			+ ", scroll " + padScroll.TargetValue + ", speed " + padSpeed.TargetValue + ", heard " + StepsSent("heard") + ", verify " + StepsSent("verify") + ", routes " + StepsSent("routes") + " now " + string.Concat(padRouter.GetComponentsInChildren<SynthConnection>().Select(c => c.GetActive() ? 1 : 0))
			+ ", drums " + StepsSent("drums") + "; melody " + shown.name + " rows " + visible.First() + "-" + visible.Last()
			+ " cells " + string.Join(" ", shown.ActiveButtonIndexes.Select(v => v.x + ":" + v.y).ToArray()) + " texture " + new string(columns.ToArray())
			+ ", pads " + StepsSent("pads") + ", sequencer " + (sampleSequencerStep < 0 ? "-" : "step " + sampleSequencerStep) + " sources " + sources);
		// How many steps each watched pattern's sequencer has played: they step only while the global tempo plays.
		parts.Add("steps played: " + string.Join(", ", stepsPlayed.Select(p => p.Key.name + " " + p.Value).ToArray()));
	}

	static string Rows(SequencerState p)
	{
		return string.Join("/", Enumerable.Range(0, p.RowCount).Select(r => new string(Enumerable.Range(0, p.StepCount).Select(s => p.GetState(s, r) != 0 ? 'x' : '.').ToArray())).ToArray());
	}

	// The pad's node on or off, the panel up (and whether advanced is unlocked), each control's value and the last value
	// sent to the pad's instrument, and the songs' and synths' menus: the one open (after its category), the name in it,
	// OK clickable and the list.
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
		var open = new[] { saveSong, loadSong }.Select(t => t.saveLoadMenu.GetComponent<MenuFile>()).Concat(new[] { saveSynth, loadSynth }.Select(m => m.fileMenu)).FirstOrDefault(m => m.thisMenu.IsOpen);
		if (open != null)
			parts.Add(string.Format("{4}: {0} open, name '{1}', OK {2}, list [{3}]", open.name, open.fileList.Filename, open.okWidget.ClickableInterpolator.TargetValue,
				(open.fileList.listMesh.text ?? "").TrimEnd('\n').Replace("\n", ", "), open.Category.ToLower()));
	}

	static bool BarTarget(Transform b, string name) { return b.Find(name).GetComponent<Interpolator>().TargetValue == 1; }
}
