// The HUD and the menus. The HUD's camera (with Hud) goes under the main camera; the menus are holograms 0.2 in
// front of it, clicked by the game's Cursor with the HUD on. "button Menu" opens the main menu (or "button Hud", then
// a click on MENU at 952,672); "axis Mouse X|Y <px a frame>" moves the cursor, "button Interact" (or "click") clicks,
// a held Interact with Mouse X drags a slider; back in a window after fullscreen, "mouse x y" and "click" take the
// cursor again. Rows are 78 px apart at x 640, from y 594 down (row 3 is the centre). Main (rows 2-6): Recordings
// (the recording part's menu), Return, Options, New game, Exit. Options (0-6): VSync, Mouse sensitivity, Resolution,
// Recordings folder, Help, Respawn, Back; its second column, 436 px to the right (x 1076): Antialiasing (0), High
// latency (1) and Unlock all (2), which ask first: OK or UNLOCK ALL (4), Cancel (5). Resolution: a pad of sizes (rows
// 0-1), Windowed (3), Apply (4), Back (5).
// Error: OK (4), Open save folder (5). Scene.BuildOldMenus() builds the older OnGUI menus (GUIManager also opens on
// Menu, so the scene leaves them out).
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;

public static partial class Scene
{
	public static Hud hud;
	public static Menu mainMenu, optionsMenu, resolutionMenu, resolutionConfirm, newGameMenu, errorMenu, unlockAllMenu, highLatencyMenu;
	public static MenuButtonUnlockAll unlockAll;
	public static NotificationDisplay notifications;
	public static MenuButtonSubmenu recordingsButton;
	public static OptionsMenuOld oldOptions;
	public static ConfirmationMenu oldConfirmation;
	public static ChoiceDialog choiceDialog;
	public static NotificationDialog notificationDialog;
	static MenuWidget buttonPrefab, sliderPrefab, padPrefab;
	static List<Menu> menus = new List<Menu>();

	static partial void BuildMenus() { BuildHudAndMenus(); }

	public static void BuildHudAndMenus()
	{
		var prefabs = new GameObject("MenuPrefabs");
		prefabs.SetActive(false);
		buttonPrefab = MakeWidget("Button", prefabs.transform, Vector3.zero, 0);
		sliderPrefab = MakeWidget("Slider", prefabs.transform, Vector3.zero, 1);
		padPrefab = MakeWidget("Pad", prefabs.transform, Vector3.zero, 2);
		menus.Clear();

		var cam = Node("HudCamera");
		var hudCamera = Add<Camera>(cam, c => c.nearClipPlane = 0.01f);
		hud = Add<Hud>(cam, h => { h.hudCamera = hudCamera; h.hudActiveInterpolator = Value("HudActive", cam.transform); });
		var display = Node("HudDisplay", cam.transform, new Vector3(0, 0, 1));
		Add<Renderer>(display);
		Add<HudDisplay>(display);
		Add<FadeWithHud>(display);
		notifications = MakeNotification(cam.transform, new Vector3(0, -0.09f, 0.2f));
		Add<NotificationToast>(Node("Toast"), t => t.toast = new Texture2D(256, 64));

		mainMenu = HoloMenu("MainMenu");
		optionsMenu = HoloMenu("OptionsMenu");
		resolutionMenu = HoloMenu("ResolutionMenu");
		resolutionConfirm = HoloMenu("ResolutionConfirm");
		newGameMenu = HoloMenu("NewGameMenu");
		errorMenu = HoloMenu("ErrorMenu");
		highLatencyMenu = HoloMenu("HighLatencyMenu");
		Add<MenuManager>(Node("MenuManager"), m => m.defaultMenu = mainMenu);
		var icon = MakeWidget("MenuIcon", cam.transform, new Vector3(0.1f, 0.1f, 0.2f), 0);
		icon.SetText("MENU");
		Add<OpenMenuOnInterpolator>(icon.gameObject, o => { o.interpolator = icon.interpolator; o.menu = mainMenu; });

		recordingsButton = On<MenuButtonSubmenu>(Row(mainMenu, 2, "Recordings"));
		On<MenuButtonReturn>(Row(mainMenu, 3, "Return"), b => b.menuToClose = mainMenu);
		On<MenuButtonSubmenu>(Row(mainMenu, 4, "Options"), b => b.submenu = optionsMenu);
		var confirm = On<MenuButtonConfirm>(Row(newGameMenu, 4, "DISCARD SAVEGAME"));
		On<MenuButtonStartNewGame>(Row(mainMenu, 5, "New game"), b => { b.confirmationMenu = newGameMenu; b.confirmationOkButton = confirm; });
		var exit = MakeWidget("Exit", mainMenu.transform, RowAt(6), 0);
		exit.SetText("Exit");
		Add<MenuButtonExitGame>(exit.gameObject, b => b.interpolator = exit.interpolator);
		Add<VersionLabel>(Label(mainMenu, 7).gameObject, v => v.textMesh = v.GetComponent<TextMesh>());
		Label(newGameMenu, 3).text = "Start a new game? The savegame is put aside.";
		On<MenuButtonReturn>(Row(newGameMenu, 5, "Cancel"), b => b.menuToClose = newGameMenu);

		On<MenuSetting>(Row(optionsMenu, 0, "VSync"), s => s.settingName = "VSync");
		On<MenuSetting>(Row(optionsMenu, 0, "Antialiasing", null, 1), s => s.settingName = "Antialiasing");
		On<MenuSetting>(Row(optionsMenu, 1, "Mouse sensitivity", sliderPrefab), s => s.settingName = "MouseSensitivity");
		On<MenuButtonSubmenu>(Row(optionsMenu, 2, "Resolution"), b => b.submenu = resolutionMenu);
		On<MenuButtonOpenFolder>(Row(optionsMenu, 3, "Recordings folder"), b => b.category = "Recordings");
		On<MenuButtonOpenUrl>(Row(optionsMenu, 4, "Help"), b => b.url = "https://example.com/help");
		On<MenuButtonRespawn>(Row(optionsMenu, 5, "Respawn"));
		On<MenuButtonReturn>(Row(optionsMenu, 6, "Back"), b => b.menuToClose = optionsMenu);
		unlockAllMenu = HoloMenu("UnlockAllMenu");
		Label(unlockAllMenu, 3).text = "Unlock everything in the game?";
		var unlock = On<MenuButtonConfirm>(Row(unlockAllMenu, 4, "UNLOCK ALL"));
		On<MenuButtonReturn>(Row(unlockAllMenu, 5, "Cancel"), b => b.menuToClose = unlockAllMenu);
		// The scene's unlockable values: the puzzles' goals here; the studio adds its advanced synths.
		unlockAll = On<MenuButtonUnlockAll>(Row(optionsMenu, 2, "Unlock all", null, 1), b => { b.confirmationMenu = unlockAllMenu; b.confirmationOkButton = unlock; b.unlockInterpolators = new List<Interpolator> { door, goalDone }; });
		Label(highLatencyMenu, 3).text = "High latency: steadier sound, later to answer. Switch it on?";
		var latencyOk = On<MenuButtonConfirm>(Row(highLatencyMenu, 4, "OK"));
		On<MenuButtonReturn>(Row(highLatencyMenu, 5, "Cancel"), b => b.menuToClose = highLatencyMenu);
		On<MenuButtonHighLatency>(Row(optionsMenu, 1, "High latency", null, 1), b => { b.confirmationMenu = highLatencyMenu; b.confirmationOkButton = latencyOk; });

		var pad = Row(resolutionMenu, 0.5f, "Size", padPrefab);
		var size = Label(resolutionMenu, 2);
		var windowed = Row(resolutionMenu, 3, "Windowed");
		var apply = Row(resolutionMenu, 4, "Apply");
		On<MenuButtonReturn>(Row(resolutionMenu, 5, "Back"), b => b.menuToClose = resolutionMenu);
		Label(resolutionConfirm, 0).text = "Keep this resolution?";
		var count = Label(resolutionConfirm, 1);
		Add<MenuTimeout>(count.gameObject, t => { t.menuToClose = resolutionConfirm; t.numberTextMesh = count; });
		On<MenuButtonConfirm>(Row(resolutionConfirm, 3, "Keep"));
		On<MenuButtonReturn>(Row(resolutionConfirm, 4, "Revert"), b => b.menuToClose = resolutionConfirm);
		Add<MenuResolution>(resolutionMenu.gameObject, r => { r.sliderWidget = pad; r.windowedWidget = windowed; r.applyWidget = apply; r.resolutionText = size; r.thisMenu = resolutionMenu; r.confirmationMenu = resolutionConfirm; });

		var ok = Row(errorMenu, 4, "OK");
		On<MenuButtonReturn>(ok, b => b.menuToClose = errorMenu);
		var folder = Row(errorMenu, 5, "Open save folder");
		On<MenuButtonOpenFolder>(folder, b => b.category = "Game");
		var showFolder = Value("ShowFolder", errorMenu.transform);
		Add<InterpolatorSetMenuWidgetClickable>(folder.gameObject, c => { c.widgets.Add(folder); c.interpolators.Add(showFolder); });
		Add<ErrorMenu>(errorMenu.gameObject, e => { e.thisMenu = errorMenu; e.okButton = ok; e.textMesh = Label(errorMenu, 2); e.openSaveFolderShowingInterpolator = showFolder; });
	}

	static NotificationDisplay MakeNotification(Transform parent = null, Vector3 at = default(Vector3))
	{
		var g = Node("Notification", parent, at);
		return Add<NotificationDisplay>(g, n => n.textMesh = Add<TextMesh>(g));
	}

	/// <summary>A menu widget: a label, its value and clickable interpolators, a collider and a Hologram; kind 0 is a
	/// button (clicked), 1 a slider (dragged sideways), 2 a pad (picks a step by height).</summary>
	public static MenuWidget MakeWidget(string name, Transform parent, Vector3 position, int kind)
	{
		var g = Node(name, parent, position);
		var value = Value("Value", g.transform);
		var clickable = Value("Clickable", g.transform, i => i.initialValue = 1);
		var text = Add<TextMesh>(g);
		MenuWidget w;
		if (kind == 0) w = Add<MenuButton>(g, b => b.textMesh = text);
		else w = Add<MenuSlider>(g, b => b.textMesh = text);
		w.interpolator = value;
		w.clickableInterpolator = clickable;
		if (kind == 0) Add<ClickInterpolation>(g, c => { c.interpolators.Add(value); c.onCursor = true; });
		if (kind == 1) Add<SlideInterpolation>(g, c => { c.interpolators.Add(value); c.onCursor = true; c.steps = 1; });
		if (kind == 2) { Add<XYPadInterpolation>(g, c => c.yInterpolators.Add(value)); g.transform.localScale = new Vector3(0.12f, 0.05f, 1); }
		Add<BoxCollider>(g, b => b.size = kind == 2 ? new Vector3(1, 1, 0.01f) : new Vector3(0.12f, 0.02f, 0.002f));
		Add<Hologram>(g, h => h.clickableInterpolator = clickable);
		return w;
	}

	// A menu whose holograms show (and take clicks) only while it is open.
	static Menu HoloMenu(string name)
	{
		var m = MakeMenu(name);
		menus.Add(m);
		return m;
	}

	// Rows stand in a column at the centre; column 1 is a second one to its right.
	static Vector3 RowAt(float row, int column = 0) { return new Vector3(0.14f * column, 0.075f - 0.025f * row, 0); }

	static MenuWidgetSpawner Row(Menu menu, float row, string text, MenuWidget prefab = null, int column = 0)
	{
		return Add<MenuWidgetSpawner>(Node(text, menu.transform, RowAt(row, column)), s => { s.widgetPrefab = prefab ?? buttonPrefab; s.text = text; });
	}

	// A menu button's component on its spawner, wired to it through its "widget" field as the scene would be.
	static T On<T>(MenuWidgetSpawner s, System.Action<T> set = null) where T : MonoBehaviour
	{
		return Add<T>(s.gameObject, c => { typeof(T).GetField("widget").SetValue(c, s); if (set != null) set(c); });
	}

	static TextMesh Label(Menu menu, int row) { return Add<TextMesh>(Node("Label", menu.transform, RowAt(row))); }

	/// <summary>The older OnGUI menus: GUIManager opening OptionsMenuOld on Menu, a ConfirmationMenu to push, and
	/// the choice, load and notification dialogs (shown while their alpha is above 0).</summary>
	public static void BuildOldMenus()
	{
		var g = Node("GUIManager");
		oldOptions = Add<OptionsMenuOld>(g, o =>
		{
			o.background = new Texture2D(800, 600);
			o.returnStyle = Style(); o.exitStyle = Style(); o.invertStyle = Style(); o.resetStyle = Style(); o.toStudioStyle = Style(); o.toWorldStyle = Style();
		});
		oldConfirmation = Add<ConfirmationMenu>(g, c => c.message = "Are you sure?");
		choiceDialog = Add<ChoiceDialog>(Node("ChoiceDialog"), d => { d.background = new Texture2D(500, 200); d.firstChoice = Style(); d.secondChoice = Style(); });
		Add<LoadDialog>(Node("LoadDialog"), d => { d.background = new Texture2D(500, 200); d.spinner = new Texture2D(64, 64); });
		notificationDialog = Add<NotificationDialog>(Node("NotificationDialog"), d => { d.background = new Texture2D(500, 200); d.continueButton = Style(); });
		Add<GUIManager>(g, m => { m.mouseCursor = new Texture2D(32, 32); m.defaultMenu = oldOptions; });
	}

	static GUIStyle Style() { var s = new GUIStyle(); s.normal.background = new Texture2D(200, 60); return s; }

	static partial void MenusStatus(List<string> parts)
	{
		OldMenusStatus(parts);
		if (hud == null) return;
		string open = "", over = "-";
		foreach (var m in menus) if (m.IsOpen) open += (open == "" ? "" : ">") + m.name;
		Vector2 c = Cursor.SmoothedCursorPosition;
		RaycastHit hit;
		if (Hud.IsActive && Physics.Raycast(hud.hudCamera.ScreenPointToRay(c), out hit, 600, 1 << LayerMask.NameToLayer("Hologram")))
			over = hit.collider.GetComponent<TextMesh>() != null ? hit.collider.GetComponent<TextMesh>().text : hit.collider.name;
		parts.Add(string.Format(CultureInfo.InvariantCulture, "HUD {0}, menu {1}, cursor {2:0},{3:0} on {4}, VSync {5}, sensitivity {6:0.00}, screen {7}x{8}{9}, note '{10}'",
			Hud.IsActive ? "on" : "off", open == "" ? "-" : open, c.x, c.y, over, QualitySettings.vSyncCount, Settings.Get("MouseSensitivity").Value,
			Screen.width, Screen.height, Screen.fullScreen ? " full" : "", notifications.textMesh.text));
		parts.Add("unlock all " + Settings.Get("UnlockAll").TargetValue + ", unlocked " + string.Join(" ", unlockAll.unlockInterpolators.Select(i => i.name + " " + i.TargetValue).ToArray()));
		parts.Add("high latency " + Settings.Get("HighLatency").Value.ToString("0.0", CultureInfo.InvariantCulture));
	}
}
