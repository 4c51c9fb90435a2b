// Recording what plays (Recorder with its record and tempo buttons), the recordings menu that logs in to YouTube and
// starts an upload, the upload's progress menu, and Steam's achievements (SteamManager). The cursor starts at the
// screen's centre; the buttons sit that many pixels from it: record (-300, -200), tempo (-100, -200), and in the
// recordings menu (Recordings in the main menu opens it) the list's first row (0, 285), login (-200, -100), upload
// (0, -100), unlisted (200, -100); the error menu's OK (0, -78).
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;

public static partial class Scene
{
	public static Interpolator recordButton, recordingPrimed, recording, tempo;
	public static Menu recordingsMenu, uploadMenu;
	public static MenuList recordingFiles;
	public static MenuWidgetSpawner loginButton, uploadButton;
	public static MenuYoutubeUploadProgress uploadProgress;
	static TextMesh notification, errorText;
	static MenuButton widgetPrefab;

	static partial void BuildRecording() { MakeRecording(); }

	public static void MakeRecording()
	{
		// The helper programs exist for OSX and Windows only; a debug build keeps the save folder in the working directory.
		Application.platform = RuntimePlatform.OSXPlayer;
		Debug.isDebugBuild = true;
		MakeMissing();
		Add<SteamManager>(Node("SteamManager"));

		// Its buttons are laid out around the eye of the camera (MakeMissing woke the scene built so far).
		var studio = Node("Recorder", null, Camera.main != null ? Camera.main.transform.position : Vector3.zero).transform;
		recordButton = Value("RecordButton", studio);
		recordingPrimed = Value("RecordingPrimed", studio);
		recording = Value("Recording", studio);
		tempo = MakeTempo(studio);
		Add<Recorder>(studio.gameObject, r => { r.buttonInterpolator = recordButton; r.recordingPrimedInterpolator = recordingPrimed; r.recordingInterpolator = recording; r.tempoInterpolator = tempo; r.startRecordingMessage = "Recording"; r.stopRecordingMessage = "Recording saved"; });
		Button(recordButton, Px(-300, -200, 2) + 2 * Vector3.forward, new Vector3(0.3f, 0.3f, 0.1f));
		Button(tempo, Px(-100, -200, 2) + 2 * Vector3.forward, new Vector3(0.3f, 0.3f, 0.1f));

		recordingsMenu = MakeMenu("RecordingsMenu");
		if (recordingsButton != null) recordingsButton.submenu = recordingsMenu;
		var m = recordingsMenu.transform;
		// Typed text goes to both fields: the file's name and the video's title.
		var field = Add<MenuTextField>(Node("Filename", m), f => { f.thisMenu = recordingsMenu; f.textMesh = f.gameObject.AddComponent<TextMesh>(); });
		var title = Add<MenuTextField>(Node("Title", m, Px(0, -40)), f => { f.thisMenu = recordingsMenu; f.textMesh = f.gameObject.AddComponent<TextMesh>(); });
		var scroll = Value("Scroll", m);
		var rows = Node("List", m, Px(0, 150));
		rows.transform.localScale = Px(400, -300) + Vector3.forward; // ten rows of 30 pixels, the first on top
		Clickable(rows, new Vector3(1, 1, 0.01f));
		Add<Hologram>(rows);
		recordingFiles = Add<MenuList>(rows, l => { l.thisMenu = recordingsMenu; l.listMesh = rows.AddComponent<TextMesh>(); l.textField = field;
			l.listYInterpolator = Value("ListY", m); l.listPressInterpolator = Value("ListPress", m); l.scrollInterpolator = scroll; l.scrollShowingInterpolator = Value("ScrollShowing", m);
			l.scrollPad = Add<XYPadInterpolation>(Node("ScrollPad", m), p => p.yInterpolators.Add(scroll)); });
		Add<XYPadInterpolation>(rows, p => { p.ySteps = 10; p.yInterpolators.Add(recordingFiles.listYInterpolator); p.pressInterpolators.Add(recordingFiles.listPressInterpolator); });
		var list = Add<MenuRecordingList>(m.gameObject, r => { r.thisMenu = recordingsMenu; r.fileList = recordingFiles; });
		loginButton = Widget("Login", m, -200, -100);
		uploadButton = Widget("Upload", m, 0, -100);
		var unlisted = Widget("Unlisted", m, 200, -100);
		Add<YoutubeAccountWidget>(m.gameObject, y => { y.loginButtonWidget = loginButton; y.uploadButtonWidget = uploadButton; y.menuList = recordingFiles; y.accountName = Node("Account", m, Px(0, 100)).AddComponent<TextMesh>(); });

		uploadMenu = MakeMenu("UploadMenu");
		uploadProgress = Add<MenuYoutubeUploadProgress>(uploadMenu.gameObject, u => { u.thisMenu = uploadMenu; u.encodeProgressInterpolator = Value("Encoding", uploadMenu.transform);
			u.uploadProgressInterpolator = Value("Uploading", uploadMenu.transform); u.recordingList = list; u.title = title; u.unlistedCheckbox = unlisted; });
		Add<MenuButtonStartYoutubeUpload>(m.gameObject, b => { b.thisMenu = recordingsMenu; b.uploadProgressMenu = uploadProgress; b.widget = uploadButton; });
		if (Built<MenuManager>() == null) Add<MenuManager>(Node("MenuManager"), x => x.defaultMenu = recordingsMenu);
	}

	/// <summary>The global tempo's value: while it is on, the tempo plays the sequencers and the studio's pad node.</summary>
	public static Interpolator MakeTempo(Transform parent)
	{
		var t = Value("Tempo", parent);
		Add<GlobalTempoToggle>(t.gameObject, g => { g.interpolator = t; if (padSequence != null) g.nodesToPlay.Add(padSequence.GetComponent<SynthNode>()); });
		return t;
	}

	// What the Audio, Menus and Player parts own, built only while the scene lacks it: the scene flow, the audio clock,
	// the camera and a free cursor on an always open HUD, the error menu and the notifications.
	static void MakeMissing()
	{
		Activate();
		if (Built<SceneManager>() == null) MakeSceneManager();
		if (Built<GamePdSlotManager>() == null) Add<GamePdSlotManager>(Node("GamePdSlotManager"));
		var cam = Camera.main ?? Add<Camera>(Node("Main Camera"), c => c.tag = "MainCamera");
		if (Built<Cursor>() == null)
		{
			var c = Node("Cursor");
			MakeCursor(c, Node("CursorDirection", c.transform).transform, Value("Jump", c.transform));
		}
		if (Built<Hud>() == null)
			Add<Hud>(Node("Hud"), h => { h.mainCamera = cam; h.hudCamera = Add<Camera>(Node("HudCamera", cam.transform), c => c.nearClipPlane = 0.01f); h.hudActiveInterpolator = Value("HudActive", h.transform, i => i.initialValue = 1); });
		if (Built<ErrorMenu>() == null)
		{
			var menu = MakeMenu("ErrorMenu");
			var ok = Widget("OK", menu.transform, 0, -250);
			Add<MenuButtonReturn>(menu.gameObject, r => { r.widget = ok; r.menuToClose = menu; });
			Add<ErrorMenu>(menu.gameObject, e => { e.thisMenu = menu; e.okButton = ok; e.textMesh = errorText = menu.gameObject.AddComponent<TextMesh>(); e.openSaveFolderShowingInterpolator = Value("SaveFolderShowing", menu.transform); });
		}
		if (Built<NotificationDisplay>() == null) notification = MakeNotification().textMesh;
	}

	/// <summary>The offset of that many pixels on the screen, at that distance before the camera (menus sit at 0.2).</summary>
	static Vector3 Px(float x, float y, float depth = 0.2f)
	{
		return new Vector3(x, y, 0) * (depth * Mathf.Tan(30 * Mathf.Deg2Rad) / 360);
	}

	/// <summary>A collider that the cursor hits on the HUD.</summary>
	static void Clickable(GameObject g, Vector3 size)
	{
		g.layer = LayerMask.NameToLayer("Hologram");
		Add<BoxCollider>(g, b => b.size = size);
	}

	static void Button(Interpolator i, Vector3 position, Vector3 size)
	{
		i.transform.localPosition = position;
		Clickable(i.gameObject, size);
		Add<ClickInterpolation>(i.gameObject, c => { c.interpolators.Add(i); c.onCursor = true; });
	}

	/// <summary>A menu button spawned from a widget prefab, that many pixels from the menu's centre; its Hologram takes
	/// clicks only while the button is clickable and its menu shows.</summary>
	public static MenuWidgetSpawner Widget(string text, Transform menu, float x, float y)
	{
		if (widgetPrefab == null)
		{
			var prefabs = new GameObject("Prefabs");
			prefabs.SetActive(false);
			widgetPrefab = Add<MenuButton>(Node("MenuButton", prefabs.transform), b => { b.textMesh = b.gameObject.AddComponent<TextMesh>(); b.interpolator = Value("Value", b.transform); b.clickableInterpolator = Value("Clickable", b.transform); });
			Button(widgetPrefab.interpolator, Vector3.zero, Px(120, 30) + new Vector3(0, 0, 0.01f));
			Add<Hologram>(widgetPrefab.gameObject, h => h.clickableInterpolator = widgetPrefab.clickableInterpolator);
		}
		return Add<MenuWidgetSpawner>(Node(text, menu, Px(x, y)), s => { s.widgetPrefab = widgetPrefab; s.text = text; });
	}

	static partial void RecordingStatus(List<string> parts)
	{
		if (recordingsMenu == null) return;
		var kept = System.Environment.GetEnvironmentVariable("STEAM_STANDIN_FILE") ?? "steam_achievements.txt";
		parts.Add(string.Format(CultureInfo.InvariantCulture, "recording {0:0} primed {1:0} tempo {2:0}, recordings [{3}] chosen '{4}', account {5}, encode {6:0.00} upload {7:0.00}, cursor {8:0},{9:0}{10}{11}{12}{13}",
			recording.TargetValue, recordingPrimed.TargetValue, tempo.TargetValue, (recordingFiles.listMesh.text ?? "").TrimEnd('\n').Replace("\n", ", "), recordingFiles.Filename,
			YoutubeUploadController.UserName ?? "---", uploadProgress.encodeProgressInterpolator.Value, uploadProgress.uploadProgressInterpolator.Value,
			Cursor.SmoothedCursorPosition.x, Cursor.SmoothedCursorPosition.y,
			new[] { recordingsMenu, uploadMenu }.Where(x => x.IsOpen).Select(x => ", open " + x.name).FirstOrDefault(),
			notification != null && !string.IsNullOrEmpty(notification.text) ? ", note '" + notification.text + "'" : "",
			errorText != null && ErrorMenu.Instance.thisMenu.IsOpen ? ", error '" + errorText.text.Replace("\n", " ") + "'" : "",
			File.Exists(kept) ? ", Steam keeps " + string.Join(" ", File.ReadAllLines(kept)) : ""));
	}
}
