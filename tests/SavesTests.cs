// Jobs 2, 3 and 13: the world saved and restored, a new game, songs and synths saved and loaded; what GameState does
// with a save that can't be read.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

namespace GameTests;
using Assert = Xunit.Assert;

/// <summary>
/// The save folder is resolved under the working directory. Each test starts and ends with that
/// folder deleted and the cached paths cleared, so the next access works them out again.
/// </summary>
public class SavesTests : World, IDisposable
{
	/// <summary>
	/// The inactive template from which every MenuWidgetSpawner in the rig spawns its widget.
	/// </summary>
	MenuWidget prefab;
	/// <summary>
	/// The rig's error menu, which Error reads.
	/// </summary>
	ErrorMenu errors;

	public SavesTests() { ResetSaves(); }

	public override void Dispose()
	{
		ResetSaves();
		// Input and the intro's shown flag are static, so both are put back for the next test.
		InputManager.InputActive = true;
		Intro.ResetIntro();
		base.Dispose();
	}

	// The save folder is worked out once (CWD/SaveData here): forget it and start each test without saves.
	static void ResetSaves()
	{
		// A write still pending on the worker thread could otherwise land in the folder after it
		// has been deleted.
		GameState.WaitForPendingWrite();
		foreach (var f in new[] { "saveStatePath", "progressSaveStatePath" })
			typeof(GameState).GetField(f, BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
		foreach (var d in new[] { "SaveData", "TestAssets" }) if (Directory.Exists(d)) Directory.Delete(d, true);
	}

	/// <summary>
	/// The world save, or, with suffix "1", the backup beside it.
	/// </summary>
	static string SaveFile(string suffix = "") { return Path.Combine(GameState.SavePath, "game", "world.fract" + suffix); }

	// What other parts own, at its least: the scene's manager, the camera and cursor, the HUD, the menu stack, a
	// widget prefab and the error menu; then the saves as the example builds them, and the intro as the player has it.
	void Rig()
	{
		Scene.BuildLogic();
		Scene.Add<SceneManager>(Scene.Node("SceneManager"), s => s.fadeInterpolator = Scene.Value("Fade", s.transform));
		var cam = Scene.Add<Camera>(Scene.Node("Camera"), c => c.gameObject.tag = "MainCamera");
		Scene.Add<Cursor>(cam.gameObject, c => { c.cursorDirection = cam.transform; c.enabled = false; });
		Scene.Add<Hud>(Scene.Node("Hud"), h => h.hudActiveInterpolator = Scene.Value("Active", h.transform));
		Scene.Add<MenuManager>(Scene.Node("MenuManager"));
		// The prefab's parent is inactive, so the template itself never runs.
		var prefabs = new GameObject("Prefabs");
		prefabs.SetActive(false);
		prefab = Scene.Add<MenuButton>(Scene.Node("Widget", prefabs.transform), b =>
		{
			b.interpolator = Scene.Value("Pressed", b.transform);
			b.clickableInterpolator = Scene.Value("Clickable", b.transform);
			b.textMesh = Scene.Add<TextMesh>(b.gameObject);
		});
		var menu = MakeMenu("ErrorMenu");
		var ok = Widget("OK", menu.transform);
		// The OK button closes the error menu it belongs to.
		Scene.Add<MenuButtonReturn>(ok.gameObject, r => { r.widget = ok; r.menuToClose = menu; });
		errors = Scene.Add<ErrorMenu>(menu.gameObject, e =>
		{
			e.thisMenu = menu;
			e.okButton = ok;
			e.textMesh = Scene.Add<TextMesh>(menu.gameObject);
			e.openSaveFolderShowingInterpolator = Scene.Value("SaveFolder", menu.transform);
		});
		Scene.MakeSaves();
		Scene.MakeIntro();
	}

	static Menu MakeMenu(string name) { return Scene.Add<Menu>(Scene.Node(name), m => m.showingInterpolator = Scene.Value("Showing", m.transform)); }

	MenuWidgetSpawner Widget(string name, Transform parent) { return Scene.Add<MenuWidgetSpawner>(Scene.Node(name, parent), s => s.widgetPrefab = prefab); }

	// The player has seen the intro (which holds errors back until then).
	static void IntroShown() { typeof(Intro).GetProperty("AlreadyShown").SetValue(null, true); }

	/// <summary>
	/// Null while the error menu is closed, so an assertion can tell "no error" apart from an empty
	/// message.
	/// </summary>
	string Error { get { return errors.thisMenu.IsOpen ? errors.textMesh.text : null; } }

	// A click reaches a widget only while it is clickable.
	static void Click(MenuWidgetSpawner widget, float seconds = 3f)
	{
		// The click is ignored while the widget isn't clickable, as a cursor click would be; the
		// wait runs either way.
		if (widget.ClickableInterpolator.Value == 1) widget.Interpolator.MoveTo(1);
		Run(seconds);
	}

	static string Label(MenuWidgetSpawner widget) { return ((MenuButton)widget.GetComponentInChildren<MenuWidget>()).textMesh.text; }

	[Fact]
	public void TheWorldIsSavedAndRestoredOnTheNextStart()
	{
		Rig();
		Scene.Activate();
		Run(1f);
		Scene.switches[0].MoveTo(1);
		Scene.homes[1].interpolator.MoveTo(1);
		// A save is written on a worker thread in real time, which these frames outrun: each write ends before the
		// next frame, as it would in the second of real time before the next save.
		for (int i = 0; i < 120; i++) { Frames(1); GameState.WaitForPendingWrite(); }
		Application.Quit();
		// By the time the game quits, a backup has been written and the temporary write folder is
		// empty.
		Assert.True(File.Exists(SaveFile("1")));
		Assert.Empty(Directory.GetFiles(GameState.GetPath("Temp")));

		// Resetting the engine and rebuilding the rig stand for the next start. The switch and the
		// home come back from the save.
		Engine.Reset();
		Rig();
		Scene.Activate();
		Frames(3);
		Assert.Equal(1f, Scene.switches[0].Value);
		Assert.Equal(Scene.homes[1], PlayerHome.ActiveHome);
	}

	[Fact]
	public void NewGameAfterTheCountdownPutsTheSaveAsideAndStartsTheStudioAgain()
	{
		MenuButtonStartNewGame button = null;
		// Registered as a scene, so loading it again rebuilds the rig and replaces button with the
		// new instance.
		Engine.RegisterScene("Studio", () =>
		{
			Rig();
			var confirm = MakeMenu("NewGameMenu");
			var discard = Scene.Add<MenuButtonConfirm>(confirm.gameObject, b => b.widget = Widget("Discard", confirm.transform));
			var g = Scene.Node("NewGame");
			button = Scene.Add<MenuButtonStartNewGame>(g, b => { b.widget = Widget("New game", g.transform); b.confirmationMenu = confirm; b.confirmationOkButton = discard; });
			Scene.Activate();
		});
		Engine.LoadScene("Studio");
		IntroShown();
		Run(1f);
		Scene.homes[0].interpolator.MoveTo(1);
		Run(1f);
		// Lets the home's save finish writing before the new-game menu is used.
		GameState.WaitForPendingWrite();
		var first = button;
		var ok = first.confirmationOkButton.widget;
		Click(first.widget);
		Assert.True(first.confirmationMenu.IsOpen);
		// At first the confirm label carries a countdown in brackets, and clicking it then
		// discards nothing.
		Assert.StartsWith("DISCARD SAVEGAME (", Label(ok));
		Click(ok);
		Assert.True(File.Exists(SaveFile()));

		Run(8f);
		// After eight seconds the countdown is gone, and the click takes effect.
		Assert.Equal("DISCARD SAVEGAME", Label(ok));
		Click(ok, 1.5f);
		Assert.False(Intro.AlreadyShown);
		Assert.False(File.Exists(SaveFile()));
		// The save is put aside rather than deleted: two files named world_discarded_* appear in
		// the game folder.
		Assert.Equal(2, Directory.GetFiles(Path.GetDirectoryName(SaveFile()), "world_discarded_*").Length);
		Run(2f);
		// The studio has been loaded again, so the button is a new instance and no home is active.
		Assert.NotSame(first, button);
		Assert.True(PlayerHome.ActiveHome == null);
	}

	[Theory]
	[InlineData("{\"minVersion\":\"1.2.0\",\"Content\":{}}", "You are using a version of FRACT OSC that\nis too old for the savegame")]
	[InlineData("{\"Content\":{\"Switch1\":", "Error loading savegame")]
	public void ASaveThatCantBeLoadedIsLeftAloneAndTheGameQuitsAfterSayingWhy(string save, string message)
	{
		Directory.CreateDirectory(Path.GetDirectoryName(SaveFile()));
		File.WriteAllText(SaveFile(), save);
		Rig();
		Scene.Activate();
		IntroShown();
		Run(1f);
		Assert.StartsWith(message, Error);
		// The switch is moved after the error, so any save written now would change the file.
		Scene.switches[0].MoveTo(1);
		Click(errors.okButton);
		// The first OK leaves the engine running and the second quits it. The unreadable save is
		// still byte for byte what was written.
		Assert.True(Engine.Running);
		Click(errors.okButton);
		Assert.False(Engine.Running);
		Assert.Equal(save, File.ReadAllText(SaveFile()));
	}

	[Fact]
	public void ABrokenSaveFallsBackToTheBackupAndIsKeptBesideIt()
	{
		Directory.CreateDirectory(Path.GetDirectoryName(SaveFile()));
		File.WriteAllText(SaveFile(), "{\"Content\":");
		// The backup holds a valid save with the switch at 1.
		File.WriteAllText(SaveFile("1"), "{\"Content\":{\"Switch1\":{\"value\":1}}}");
		Rig();
		Scene.Activate();
		IntroShown();
		Run(1f);
		Assert.Equal(1f, Scene.switches[0].Value);
		Assert.Equal("Couldn't load save file, loaded backup instead.", Error);
		// The broken main save is kept unchanged in one file named world_error_*.
		Assert.Equal("{\"Content\":", File.ReadAllText(Directory.GetFiles(Path.GetDirectoryName(SaveFile()), "world_error_*").Single()));
	}

	/// <summary>
	/// All set up by Songs.
	/// </summary>
	Interpolator song, openSave, openLoad, unlocked;
	List<SynthInstrumentControlPanelSwitcher> switchers;
	SongSaveLoadTrigger saveSong, loadSong;

	// The studio's side, at its least: a song (one value here), its instrument panels' switchers and the buttons that open the menus.
	void Songs()
	{
		Rig();
		song = Scene.Value("Song", null);
		openSave = Scene.Value("SaveButton", null);
		openLoad = Scene.Value("LoadButton", null);
		unlocked = Scene.Value("AdvancedSynthsUnlocked", null);
		// Three panels, each with its own type, simple and advanced interpolators.
		switchers = Enumerable.Range(0, 3).Select(i => Scene.Add<SynthInstrumentControlPanelSwitcher>(Scene.Node("Panel" + i), s =>
		{
			s.controlTypeInterpolator = Scene.Value("Type", s.transform);
			s.simpleControlsInterpolator = Scene.Value("Simple", s.transform);
			s.advancedControlsInterpolator = Scene.Value("Advanced", s.transform);
		})).ToList();
		// Both triggers share the song value, the switchers and the unlock flag; one opens the
		// save dialog and the other the load dialog.
		saveSong = Scene.MakeSongTrigger(SongSaveLoadTrigger.Type.Save, openSave, song, switchers, unlocked, prefab);
		loadSong = Scene.MakeSongTrigger(SongSaveLoadTrigger.Type.Load, openLoad, song, switchers, unlocked, prefab);
		Scene.Activate();
		IntroShown();
		Run(1f);
	}

	static MenuFile FileMenu(SongSaveLoadTrigger t) { return t.saveLoadMenu.GetComponent<MenuFile>(); }

	static string Song(string name) { return Path.Combine(GameState.GetPath("Songs"), name + ".fract"); }

	// A row of the list pressed and released, as its pad does.
	static void Pick(MenuList list, string name)
	{
		// Moves the list's y to the name's row in the list text, then holds the press for two
		// seconds before releasing it. A name missing from the list gives row -1.
		list.listYInterpolator.MoveTo(list.listMesh.text.Split('\n').ToList().IndexOf(name));
		list.listPressInterpolator.MoveTo(1);
		Run(2f);
		list.listPressInterpolator.MoveTo(0);
	}

	/// <summary>
	/// Opens the save dialog, types the name, confirms, and waits for the write to finish.
	/// </summary>
	void SaveSong(string name)
	{
		openSave.MoveTo(1);
		Run(2f);
		Input.Type(name);
		Run(2f);
		Click(FileMenu(saveSong).okWidget);
		GameState.WaitForPendingWrite();
	}

	void LoadSong(string name)
	{
		openLoad.MoveTo(1);
		Run(2f);
		Pick(FileMenu(loadSong).fileList, name);
		Click(FileMenu(loadSong).okWidget);
	}

	[Fact]
	public void ASongIsSavedUnderATypedNameAndPickedFromTheListToLoadItBack()
	{
		Songs();
		song.WarpTo(0.7f);
		SaveSong("My song");
		Assert.True(File.Exists(Song("My song")));
		Assert.False(saveSong.saveLoadMenu.IsOpen);

		song.WarpTo(0);
		LoadSong("My song");
		Assert.Equal(0.7f, song.Value);
	}

	[Fact]
	public void ASongTooNewOrNeedingLockedSynthsIsRefusedSayingWhy()
	{
		Songs();
		// The song saved next then records that panel 1 uses advanced controls.
		switchers[1].UseAdvancedControls = true;
		song.WarpTo(0.7f);
		SaveSong("Advanced");
		// A song whose minVersion is above the running version.
		File.WriteAllText(Song("Future"), "{\"minVersion\":\"1.1.0\",\"Content\":{\"value\":0.2}}");
		song.WarpTo(0);
		LoadSong("Future");
		Assert.StartsWith("You are using a version of FRACT OSC that\nis too old for the song", Error);
		Run(2f);
		Click(errors.okButton);
		LoadSong("Advanced");
		Assert.StartsWith("You are trying to load a song that uses advanced", Error);
		// The refused load leaves the song at 0.
		Assert.Equal(0f, song.Value);
		Run(2f);
		Click(errors.okButton);
		// Once advanced synths are unlocked, the same file loads.
		unlocked.WarpTo(1);
		LoadSong("Advanced");
		Assert.Equal(0.7f, song.Value);
	}

	[Fact]
	public void NamesAreFilteredAndShippedSongsCantBeSavedOverButOthersCanAfterAWarning()
	{
		Application.streamingAssetsPath = Path.GetFullPath("TestAssets");
		Directory.CreateDirectory("TestAssets/Presets/Songs");
		// A song shipped under the streaming assets presets.
		File.WriteAllText("TestAssets/Presets/Songs/FRACT Demo.fract", "{\"Content\":{\"value\":0.3}}");
		Songs();
		// The typed name, "a/b" followed by 45 c's, is 48 characters. It is saved as "ab" followed
		// by 38 c's: the slash is dropped and the name is cut to 40 characters.
		var name = "ab" + new string('c', 38);
		SaveSong("a/b" + new string('c', 45));
		Assert.True(File.Exists(Song(name)));

		song.WarpTo(0.7f);
		openSave.MoveTo(1);
		Run(2f);
		var file = FileMenu(saveSong);
		Pick(file.fileList, "FRACT Demo");
		// OK on the shipped song leaves the save dialog open and writes nothing over it.
		Click(file.okWidget);
		Assert.True(saveSong.saveLoadMenu.IsOpen);
		Pick(file.fileList, name);
		Click(file.okWidget);
		// A user song of the same name brings up the overwrite warning instead, and confirming the
		// warning writes over the file.
		Assert.True(file.overwriteWarningMenu.IsOpen);
		Click(file.overwriteWarningMenu.GetComponent<MenuButtonConfirm>().widget);
		GameState.WaitForPendingWrite();
		// Numbers read back from the JSON are doubles, so 0.7 and 0.3 are compared as doubles.
		Assert.Equal(0.7, ((Dictionary<string, object>)GameState.LoadSaveState("Songs", name)["Content"])["value"]);
		Assert.Equal(0.3, ((Dictionary<string, object>)GameState.LoadSaveState("Songs", "FRACT Demo")["Content"])["value"]);
	}

	// The pad's panel saved and loaded as a synth through its two world buttons, as the studio joins them.
	[Fact]
	public void ThePanelIsSavedAsASynthUnderATypedNameAndLoadedBackButAMissingOneIsAnError()
	{
		PdEngine.Reset();
		Rig();
		Scene.AudioScene();
		Scene.MakeStudio();
		var open = new[] { Scene.Value("SaveSynth", null), Scene.Value("LoadSynth", null) };
		// Index 0 is the save dialog's file menu and index 1 the load dialog's; each is opened by
		// the matching value in open.
		var menus = new[] { SongSaveLoadMenu.DialogType.Save, SongSaveLoadMenu.DialogType.Load }.Select((t, i) => Scene.MakeSynthMenu(t, open[i], Scene.padPanel, prefab).fileMenu).ToArray();
		Scene.Activate();
		IntroShown();
		Run(1f);
		// The pad instrument's component name prefixes the messages sent to it.
		var synth = Scene.padSequence.GetComponent<SynthNode>().GetInstrument().GetComponent().GetComponentName();
		Scene.padCutoff.Value = 0.9f;
		open[0].MoveTo(1);
		Run(2f);
		Input.Type("Bass");
		Run(2f);
		Click(menus[0].okWidget);
		Scene.padCutoff.Value = 0.1f;
		open[1].MoveTo(1);
		Run(2f);
		Pick(menus[1].fileList, "Bass");
		Click(menus[1].okWidget);
		// Loading Bass sends its saved cutoff of 0.9, replacing the 0.1 set after saving.
		Assert.Equal(0.9f, (float)PdEngine.Sent(synth + "-set-cutoff").Last().Args[0]);

		open[1].MoveTo(1);
		Run(2f);
		// A name typed into the load dialog that matches no file.
		Input.Type("Lead");
		Run(2f);
		Click(menus[1].okWidget);
		Assert.Equal("There was an error loading the song.", Error);
	}
}
