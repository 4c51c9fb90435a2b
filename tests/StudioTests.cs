// Jobs 11 and 12: the studio's step grid, playback bar and synth panel, and the rules the sequencers rest on.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

namespace GameTests;
using Assert = Xunit.Assert;

/// <summary>
/// The constructor builds the studio with its pad sequencer and a second playback bar, then starts
/// the tempo. It records every step the pad's sequencer reaches into steps, and each step that sent
/// a trigger into triggered.
/// </summary>
public class StudioTests : World
{
	/// <summary>
	/// steps gets every step in order; triggered gets only the steps at which the trigger message
	/// count grew.
	/// </summary>
	readonly List<int> steps = new List<int>(), triggered = new List<int>();
	/// <summary>
	/// The pad instrument's component name, which prefixes its messages.
	/// </summary>
	readonly string synth;
	readonly SequencerPlaybackBar fixedBar;

	public StudioTests()
	{
		PdEngine.Reset();
		Scene.BuildLogic();
		Scene.AudioScene();
		Scene.MakeStudio();
		// A second bar over the pad's first eight steps, with no scroll.
		fixedBar = Scene.Add<SequencerPlaybackBar>(Scene.Node("FixedBar", Scene.playbackBar.transform.parent), b => { b.buttonPrefab = Scene.playbackBar.buttonPrefab; b.sequencers = Scene.playbackBar.sequencers; b.loopSequencers = new List<SequencedSamples>(); });
		var tempo = Scene.MakeTempo(null);
		Scene.Activate();
		Frames(3);
		synth = Scene.padSequence.GetComponent<SynthNode>().GetInstrument().GetComponent().GetComponentName();
		int seen = 0;
		// A step counts as triggered when the trigger messages sent to the synth have grown since
		// the previous step event; seen holds the count from that event.
		Scene.padSequence.GetSequencer().StepChanged += (s, step) => {
			steps.Add(step);
			int n = PdEngine.Sent(synth + "-trigger").Count;
			if (n > seen) triggered.Add(step);
			seen = n;
		};
		// The tempo on: the bar's first step plays in the next frame.
		tempo.MoveTo(1);
		Frames(1);
	}

	void Bar(int button, string control, float value) { Scene.BarControl(button, control).MoveTo(value); }

	/// <summary>
	/// The length is set while the sliding flag is on and kept when the flag goes off. The value
	/// passed is length minus one, so Loop(1, 3) covers steps 1 to 3.
	/// </summary>
	void Loop(int button, int length)
	{
		Bar(button, "LoopLengthIsSlidingInterpolator", 1);
		Bar(button, "LoopLengthInterpolator", length - 1);
		Bar(button, "LoopLengthIsSlidingInterpolator", 0);
	}

	/// <summary>
	/// Presses seek, then waits frame by frame until the bar puts the seek target back to 0.
	/// </summary>
	void Seek(int button)
	{
		Bar(button, "SeekInterpolator", 1);
		while (Scene.BarControl(button, "SeekInterpolator").TargetValue != 0) Frames(1);
	}

	[Fact]
	public void GridButtonsPlayAsStepsAdvanceAndTheBarSeeksLoopsAndSlows()
	{
		// With the tempo just started, the fixed bar's first button shows as playing.
		Assert.Equal(1f, fixedBar.transform.Cast<Transform>().First().Find("PlayInterpolator").GetComponent<Interpolator>().TargetValue);
		Scene.PadButton(2, 1).MoveTo(1);
		Scene.PadButton(5, 0).MoveTo(1);
		Run(1.9f);
		// 16 steps pass in 1.9 seconds, and only steps 2 and 5 are set.
		Assert.Equal(Enumerable.Range(0, 16), steps);
		Assert.Equal(new[] { 2, 5 }, triggered);
		// The note message with 64 as its second argument goes out in the same engine block as the
		// first trigger.
		var note = PdEngine.Messages.First(m => m.Selector == "set-node-signal" && (float)m.Args[1] == 64);
		Assert.Equal(note.Block, PdEngine.Sent(synth + "-trigger")[0].Block);

		Seek(6);
		steps.Clear();
		Run(0.2f);
		// After a seek to 6, playback resumes at step 6, and the button of the latest step shows
		// as playing.
		Assert.Equal(6, steps[0]);
		Assert.Equal(1f, Scene.BarControl(steps.Last(), "PlayInterpolator").TargetValue);

		Loop(1, 3);
		Run(0.5f);
		// Loop(1, 3) marks buttons 1 to 3 as the loop's middle, and playback then cycles 1, 2, 3.
		Assert.Equal(new[] { 0f, 1, 1, 1, 0, 0, 0, 0 }, Enumerable.Range(0, 8).Select(i => Scene.BarControl(i, "LoopMiddleIndicator").TargetValue));
		steps.Clear();
		Run(1f);
		Assert.Equal(new[] { 1, 2, 3, 1, 2, 3, 1, 2 }, steps);

		Scene.padSpeed.MoveTo(1);
		steps.Clear();
		Run(1f);
		// With the speed at 1, a second holds 4 steps, half of the 8 counted above.
		Assert.Equal(4, steps.Count);
	}

	[Fact]
	public void PanelSendsSettingsToTheInstrumentRestoresDefaultsAndIsSavedAndLoaded()
	{
		System.Func<float> cutoff = () => (float)PdEngine.Sent(synth + "-set-cutoff").Last().Args[0];
		Run(0.5f);
		// 0.2 is the resonance sent at the start.
		Assert.Equal(0.2f, (float)PdEngine.Sent(synth + "-set-resonance").Last().Args[0]);
		Scene.padCutoff.Value = 0.9f;
		Run(1f);
		Assert.Equal(0.9f, cutoff());
		var saved = new Dictionary<string, object>();
		// The panel's settings are written into saved; a Serializer given true reads them back.
		Scene.padPanel.SaveLoad(new Serializer(false, saved));

		Scene.padRestore.MoveTo(1);
		Run(1.5f);
		// Restore sends the default cutoff of 0.5, and the restore button returns to 0.
		Assert.Equal(0.5f, cutoff());
		Assert.Equal(0f, Scene.padRestore.Value);

		Scene.padPanel.SaveLoad(new Serializer(true, saved));
		Run(0.2f);
		Assert.Equal(0.9f, Scene.padCutoff.Value);
		Assert.Equal(0.9f, cutoff());
	}

	[Fact]
	public void TheSwitchTurnsThePanelAdvancedOnceUnlockedAndAPanelShownAgainResendsItsSettings()
	{
		System.Func<string, float> last = s => (float)PdEngine.Sent(synth + "-set-" + s).Last().Args[0];
		var press = Scene.padSwitcher.GetComponent<Interpolator>();
		press.MoveTo(1);
		Run(0.5f);
		// Before advanced synths are unlocked, the switch stays on simple controls and no attack
		// is sent.
		Assert.False(Scene.padSwitcher.UseAdvancedControls);
		Assert.Empty(PdEngine.Sent(synth + "-set-attack"));

		Scene.padAdvancedUnlocked.MoveTo(1);
		Run(0.5f);
		Assert.True(Scene.padSwitcher.UseAdvancedControls);
		// Once unlocked, the panel turns advanced and sends its attack of 0.1.
		Assert.Equal(0.1f, last("attack"));
		Scene.padCutoff.Value = 0.9f;
		Run(0.5f);
		// The simple panel's cutoff change isn't sent while the advanced panel is shown; switching
		// back resends 0.9.
		Assert.Equal(0.5f, last("cutoff"));

		press.MoveTo(0);
		Run(0.5f);
		Assert.Equal(0.9f, last("cutoff"));
	}

	[Fact]
	public void APatternIsClearedAndRebuiltOnEachStateChange()
	{
		Scene.padPattern.SetState(3, 0, 1);
		Run(2f);
		Assert.Equal(new[] { 3 }, triggered);
		// Moving a cell rebuilds the pattern, so only step 6 plays after the change.
		Scene.padPattern.SetState(3, 0, 0);
		Scene.padPattern.SetState(6, 2, 1);
		Assert.Equal(1f, Scene.PadButton(6, 2).TargetValue);
		triggered.Clear();
		Run(2f);
		Assert.Equal(new[] { 6 }, triggered);

		// Without sustain, steps with no button on silence the note.
		Scene.padSequence.sustain = false;
		Scene.padPattern.Clear();
		triggered.Clear();
		Run(2f);
		Assert.Empty(triggered);
		// Args[3] of the last node signal message is 0, meaning the note was silenced.
		Assert.Equal(0f, (float)PdEngine.Messages.Last(m => m.Selector == "set-node-signal").Args[3]);

		// Lengthening the pattern empties it: the button goes off and the step is played no more.
		Scene.padPattern.SetState(6, 2, 1);
		// Setting StepCount to 32 clears the pattern.
		Scene.padPattern.StepCount = 32;
		Assert.Empty(Scene.padPattern.ActiveButtonIndexes);
		Assert.Equal(0f, Scene.PadButton(6, 2).TargetValue);
		triggered.Clear();
		Run(2f);
		Assert.Empty(triggered);
	}

	[Fact]
	public void ALoopEndsAtTheLastStepAndAFullLoopShowsNoMarkers()
	{
		// A scroll of 8 puts button 4 on step 12. A loop of 8 from there is cut at the last step,
		// 15, as shown by the end marker on button 7.
		Scene.padScroll.WarpTo(8);
		Loop(4, 8);
		Run(0.4f);
		Assert.Equal(1f, Scene.BarControl(4, "LoopStartIndicator").TargetValue);
		Assert.Equal(1f, Scene.BarControl(7, "LoopEndIndicator").TargetValue);
		steps.Clear();
		Run(2f);
		// The first 8 recorded steps are left out; after them, playback cycles 12 to 15.
		Assert.Equal(new[] { 12, 13, 14, 15, 12, 13, 14, 15 }, steps.Skip(8));

		Seek(0);
		// After the seek, no button shows a loop middle marker.
		Assert.All(Enumerable.Range(0, 8), i => Assert.Equal(0f, Scene.BarControl(i, "LoopMiddleIndicator").TargetValue));
	}

	[Fact]
	public void AGridShowingEveryStepOrSkippingARowScrollsToItsEndAndBack()
	{
		Scene.padPattern.SetState(3, 1, 1);
		Scene.padPattern.SetState(5, 0, 1);
		var stepScroll = Scene.Value("WholeStepScroll", Scene.padScroll.transform.parent);
		var rowScroll = Scene.Value("WholeRowScroll", Scene.padScroll.transform.parent);
		// Every step, and two rows with row 1 hidden (rows 0 and 2): each scroll has a length of one. Its first row is read.
		var grid = Scene.Add<SequencerButtonGrid>(Scene.Node("WholeGrid"), g => {
			g.buttonPrefab = Scene.padButtons.buttonPrefab;
			g.buttonStateGrid = Scene.padPattern;
			g.displayedSteps = 16;
			g.stepScrollInterpolator = stepScroll;
			g.displayedRows = 2;
			g.rowScrollInterpolator = rowScroll;
			g.hiddenRows = new List<bool> { false, true };
			g.stepsLeftInterpolators = new List<Interpolator>();
		});
		Scene.Activate();
		// The grid's children come two per step, so the even ones are the first displayed row's 16
		// buttons, shown as 'x' where on.
		System.Func<string> shown = () => new string(grid.transform.Cast<Transform>().Where((b, i) => i % 2 == 0).Select(b => b.GetComponent<Interpolator>().TargetValue == 1 ? 'x' : '.').ToArray());
		Frames(2);
		// Step 5 of row 0 is set, so the first row shows x at index 5.
		Assert.Equal(".....x..........", shown());

		stepScroll.MoveTo(1);
		Run(1f);
		// A step scroll of one moves the shown x one place left, to index 4, and scrolling back to
		// 0 returns it.
		Assert.Equal("....x...........", shown());
		stepScroll.MoveTo(0);
		Run(1f);
		Assert.Equal(".....x..........", shown());

		rowScroll.MoveTo(1);
		Run(1f);
		// A row scroll of one brings row 1's cell at step 3 into the first displayed row.
		Assert.Equal("...x............", shown());
	}

	[Fact]
	public void ASongsGridIsSavedAndLoadedThroughTheSongsCategory()
	{
		Scene.padPattern.SetState(1, 2, 1);
		Scene.padPattern.SetState(9, 0, 1);
		var content = new Dictionary<string, object>();
		Scene.padPattern.SaveLoad(new Serializer(false, content));
		// Cells from a bigger grid and a partial triple are skipped on loading.
		((List<int>)content["activeButtons"]).AddRange(new[] { 20, 0, 1, 3 });
		// Writing to the Songs category and reading back sends the pattern through the song file
		// format.
		GameState.WriteSaveState("Songs", "studio-test", new Dictionary<string, object> { { "Content", content } });
		Scene.padPattern.Clear();

		var song = GameState.LoadSaveState("Songs", "studio-test");
		// The file is deleted right after loading, so it doesn't stay in the save folder.
		File.Delete(Path.Combine(GameState.GetPath("Songs"), "studio-test.fract"));
		Scene.padPattern.SaveLoad(new Serializer(true, (Dictionary<string, object>)song["Content"]));
		// Only the two set cells come back; the extra ints are skipped.
		Assert.Equal(new[] { new Vector2(1, 2), new Vector2(9, 0) }, Scene.padPattern.ActiveButtonIndexes.OrderBy(v => v.x));
		Run(2f);
		// Both restored cells play.
		Assert.Equal(new[] { 1, 9 }, triggered);
	}
}

// Job 11's other sequencers, as the studio joins them: the grid's switch, the router, the melody's scale and pad, the pads' voices.
public class SequencersTests : World
{
	/// <summary>
	/// The global tempo, started at the end of the constructor.
	/// </summary>
	readonly Interpolator tempo;

	public SequencersTests()
	{
		PdEngine.Reset();
		InputManager.InputActive = true;
		Scene.BuildLogic();
		Scene.AudioScene();
		Scene.PlayerScene();
		Scene.MakeStudio();
		Scene.MakeSequencers();
		tempo = Scene.MakeTempo(null);
		Scene.Activate();
		Frames(3);
		tempo.MoveTo(1);
	}

	[Fact]
	public void EverySequencerStepsOnlyWhileTheGlobalTempoPlaysFromTheBarItStarts()
	{
		var sequencers = Object.FindObjectsOfType(typeof(PureDataSequencer)).Cast<PureDataSequencer>().ToList();
		var played = new List<PureDataSequencer>();
		foreach (var s in sequencers) s.StepChanged += (q, step) => played.Add(q);
		// With the tempo stopped, no sequencer steps during a second.
		tempo.MoveTo(0);
		Run(1f);
		Assert.Empty(played);

		tempo.MoveTo(1);
		Frames(1);
		// Pad, routes, drums and melody each play the bar's step at once.
		Assert.Equal(4, played.Distinct().Count());
		// In that first frame, each of the four takes exactly one step.
		Assert.Equal(4, played.Count);
		Run(1f);
		// After another second each has taken 9 steps: the first one plus 8 during the second.
		Assert.All(sequencers, s => Assert.Equal(9, played.Count(p => p == s)));

		tempo.MoveTo(0);
		played.Clear();
		Run(1f);
		Assert.Empty(played);
	}

	[Fact]
	public void TheGridSwitchedToTheRoutesTurnsTheRoutersOutputPerStep()
	{
		// The switch's click moves the grid onto the routes pattern.
		GameObject.Find("GridSwitch").SendMessage("OnCrosshairDown", null, SendMessageOptions.DontRequireReceiver);
		Run(0.5f);
		Scene.PadButton(3, 1).MoveTo(1);
		Run(2.5f);
		Assert.Equal(1, Scene.routePattern.GetState(3, 1));
		Assert.Equal(0, Scene.padPattern.GetState(3, 1));
		// StepsSent("routes") has '1' at index 3, the step the button set.
		Assert.Equal('1', Scene.StepsSent("routes")[3]);
	}

	[Fact]
	public void TheShownMelodyIsInItsInstrumentsScaleAndThePadPaintsItsRows()
	{
		Scene.instrument.MoveTo(1);
		Run(0.5f);
		Assert.Equal("Melody1a", Scene.melodyButtons.buttonStateGrid.name);
		// The melody grid shows Melody1a, with row 36 as its first visible row.
		Assert.Equal(36, Scene.melodyButtons.hiddenRows.IndexOf(false));
		var pad = Scene.melodyButtons.transform.parent.Find("PaintPad").GetComponent<XYPadInterpolation>();
		pad.xInterpolators[0].MoveTo(2);
		pad.yInterpolators[0].MoveTo(4);
		pad.pressInterpolators[0].MoveTo(1);
		Frames(2);
		// Pressing the pad at x 2, y 4 paints a single cell, step 2 row 46, in melodies[2].
		Assert.Equal(new[] { new Vector2(2, 46) }, Scene.melodies[2].ActiveButtonIndexes);
	}

	[Fact]
	public void TheFirstMelodyIsPlayedThroughThePadPolyVoicesOneStepABlock()
	{
		Scene.melodies[0].SetState(1, 60, 1);
		Scene.melodies[0].SetState(2, 67, 1);
		Run(2.5f);
		var voices = (SequencedPadVoices)Object.FindObjectsOfType(typeof(SequencedPadVoices))[0];
		string poly = voices.GetGamePdComponent().GetComponentName();
		var play = PdEngine.Sent(poly + "-play");
		// Notes 60 and 67, at steps 1 and 2, are sent in that order to the poly voices' play, and
		// a flush goes out in the same block as the first.
		Assert.Equal(new[] { 60f, 67f }, play.Take(2).Select(m => System.Convert.ToSingle(m.Args[0])));
		Assert.Contains(PdEngine.Sent(poly + "-flush"), m => m.Block == play[0].Block);
	}
}
