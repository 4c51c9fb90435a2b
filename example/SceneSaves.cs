// The saves: GameSaver keeps the world (the puzzle's interpolators and the player's homes) through a SaveGroup; a home
// is a zone, and the last one entered is home. Makers of the intro (the player plays it) and of the song and synth
// save and load menus, for the parts whose player and studio hold them.
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;

public static partial class Scene
{
	public static GameSaver gameSaver;
	public static SaveGroup world;
	public static PlayerHome[] homes;
	public static Intro intro;

	static partial void BuildSaves() { MakeSaves(); }

	public static void MakeSaves()
	{
		var saves = Node("Saves").transform;
		homes = new[] { MakeHome("HomeA", saves, new Vector3(-3.5f, 0, 2)), MakeHome("HomeB", saves, new Vector3(3.5f, 0, 2)) };
		world = Add<SaveGroup>(Node("World", saves), g =>
		{
			foreach (var i in switches.Concat(new[] { door, lamp, dial, dialInRange, lever, leverSteps, leverMoving, goalDone, goalHighlight }))
				g.objectsToSave.Add(new SaveGroup.SaveObject { name = i.name, component = i });
			foreach (var h in homes) g.objectsToSave.Add(new SaveGroup.SaveObject { name = h.name, component = h });
		});
		gameSaver = Add<GameSaver>(saves.gameObject, s => s.savableComponent = world);
	}

	/// <summary>The intro of a first start: the player is held at its start on the floor, looking at the first home, for
	/// the three seconds it plays, and left there. It turns input off until played, so only a scene whose player plays it
	/// (Player, on InitializationDone) has it: world2's.</summary>
	public static Intro MakeIntro()
	{
		var start = Node("Intro", null, new Vector3(0, 1, -1)).transform;
		return intro = Add<Intro>(start.gameObject, i => { i.followInterpolator = Value("Follow", start, f => { f.time = 3f; f.linear = true; }); i.followTransform = start; i.followLookTransform = homes[0].transform; });
	}

	/// <summary>A home: a zone (on "Ignore Raycast", so clicks pass through it) that makes itself home when the player enters.</summary>
	public static PlayerHome MakeHome(string name, Transform parent, Vector3 position)
	{
		var g = Node(name, parent, position);
		g.layer = LayerMask.NameToLayer("Ignore Raycast");
		var zone = Value("Zone", g.transform);
		Add<BoxCollider>(g, c => { c.isTrigger = true; c.size = new Vector3(4, 4, 4); });
		Add<TriggerInterpolation>(g, t => t.interpolators.Add(zone));
		return Add<PlayerHome>(g, h => h.interpolator = zone);
	}

	// A menu takes clicks only while it is open: a HologramGroup hands its showing value to the Hologram of each
	// widget under it, which turns the widget's colliders off while the menu is closed or the widget is not clickable.
	static Menu MakeMenu(string name)
	{
		var m = Add<Menu>(Node(name), x => x.showingInterpolator = Value("Showing", x.transform));
		Add<HologramGroup>(m.gameObject, h => { h.holograms.Add(m.transform); h.showingInterpolators.Add(m.showingInterpolator); });
		return m;
	}

	static MenuWidgetSpawner Widget(string name, Transform parent, MenuWidget prefab)
	{
		return Add<MenuWidgetSpawner>(Node(name, parent), s => { s.widgetPrefab = prefab; s.text = name; });
	}

	/// <summary>A file menu: a name typed or picked from its category's list, then OK; a saving one warns before overwriting.
	/// As the recordings menu, its list's ten rows (30 pixels each, from 285 px above the centre down) are picked through
	/// an XY pad over them; the name shows 40 px below the centre and OK stands 100 px below it.</summary>
	public static MenuFile MakeFileMenu(string name, bool saving, MenuWidget widgetPrefab)
	{
		var menu = MakeMenu(name);
		var t = menu.transform;
		var field = Add<MenuTextField>(Node("Name", t, Px(0, -40)), f => { f.thisMenu = menu; f.textMesh = Add<TextMesh>(f.gameObject); });
		var rows = Node("List", t, Px(0, 150));
		rows.transform.localScale = Px(400, -300) + Vector3.forward;
		Clickable(rows, new Vector3(1, 1, 0.01f));
		var list = Add<MenuList>(rows, l =>
		{
			l.thisMenu = menu;
			l.listMesh = Add<TextMesh>(l.gameObject);
			l.textField = field;
			l.listYInterpolator = Value("Row", l.transform);
			l.listPressInterpolator = Value("Press", l.transform);
			l.scrollInterpolator = Value("Scroll", l.transform);
			l.scrollShowingInterpolator = Value("ScrollShowing", l.transform);
			l.scrollPad = Add<XYPadInterpolation>(Node("ScrollPad", l.transform), p => p.yInterpolators.Add(l.scrollInterpolator));
		});
		// What takes the cursor over the list does so only while the menu shows, through a Hologram of its own.
		Add<Hologram>(list.gameObject);
		Add<XYPadInterpolation>(rows, p => { p.ySteps = 10; p.yInterpolators.Add(list.listYInterpolator); p.pressInterpolators.Add(list.listPressInterpolator); });
		var ok = Widget("OK", t, widgetPrefab);
		ok.transform.localPosition = Px(0, -100);
		Menu warning = null;
		if (saving)
		{
			warning = MakeMenu(name + "Overwrite");
			Add<MenuButtonConfirm>(warning.gameObject, b => b.widget = Widget("OVERWRITE", warning.transform, widgetPrefab));
		}
		return Add<MenuFile>(menu.gameObject, f => { f.thisMenu = menu; f.fileList = list; f.okWidget = ok; f.overwriteWarningMenu = warning; });
	}

	/// <summary>The studio's song saved or loaded in the "Songs" category: the trigger's interpolator at 1 opens the file menu.</summary>
	public static SongSaveLoadTrigger MakeSongTrigger(SongSaveLoadTrigger.Type type, Interpolator open, SavableComponent song,
		List<SynthInstrumentControlPanelSwitcher> switchers, Interpolator advancedUnlocked, MenuWidget widgetPrefab)
	{
		var file = MakeFileMenu("Song" + type, type == SongSaveLoadTrigger.Type.Save, widgetPrefab);
		return Add<SongSaveLoadTrigger>(Node("Song" + type + "Trigger"), t =>
		{
			t.type = type;
			t.interpolator = open;
			t.saveLoadMenu = file.thisMenu;
			t.switchers = switchers;
			t.isAdvancedSynthUnlocked = advancedUnlocked;
			t.savableComponent = song;
		});
	}

	/// <summary>A synth's settings saved or loaded in the "Synths" category: its file menu, opened when open stops at 1.</summary>
	public static SongSaveLoadMenu MakeSynthMenu(SongSaveLoadMenu.DialogType type, Interpolator open, SavableComponent synth, MenuWidget widgetPrefab)
	{
		var file = MakeFileMenu("Synth" + type, type == SongSaveLoadMenu.DialogType.Save, widgetPrefab);
		Add<OpenMenuOnInterpolator>(open.gameObject, o => { o.interpolator = open; o.menu = file.thisMenu; });
		return Add<SongSaveLoadMenu>(file.gameObject, m => { m.dialogType = type; m.category = "Synths"; m.savableComponent = synth; m.fileMenu = file; });
	}

	static partial void SavesStatus(List<string> parts)
	{
		parts.Add("home " + (PlayerHome.ActiveHome != null ? PlayerHome.ActiveHome.name : "none"));
		if (intro != null) parts.Add(intro.Animating ? string.Format(CultureInfo.InvariantCulture, "intro {0:0.00}, input off", intro.followInterpolator.Value) : "intro " + (Intro.AlreadyShown ? "shown" : "not shown"));
	}
}
