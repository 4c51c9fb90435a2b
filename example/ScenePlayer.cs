// The player and what it touches: the player with its camera, cursor and character controller on a floor that ends
// over a pit, a trigger zone that lights up while the player stands in it, a button ahead over the pit (a click
// steps it and plays its animation), a respawn zone that sets the checkpoint, the pit that kills, and the debug tools.
// The world's synth track (SynthWorld) goes with the player: its pad rises while the player walks.
// The audio listener is on its camera: sounds are heard from where the player stands and faces.
// Beside the way at z 12, right of it: a sign lit while the crosshair is on it (2, 1.7), a button for the HUD's free
// cursor (3, 1.7; open the HUD with the Hud button while looking at it, then click) and a watcher facing the player
// (4, 1.7) that the lantern the player carries on its camera turns to when the player looks near it. A guide light
// on the floor's left edge follows the player along it and in height; a pad behind the start (0, -3.5) teleports the
// player who stands a second on it onto the world's platform (ScenePuzzles, x -108).
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

public static partial class Scene
{
	public static Player player;
	public static Interpolator zoneLit, buttonState, buttonHover, debugOn;
	public static GameObject button;
	public static Transform checkpoint;
	public static Interpolator signLit, teleportCharge;
	public static CursorButton cursorButton;
	public static Transform lantern, watcher, guide, guideLight;

	static partial void BuildPlayer() { PlayerScene(); }

	public static void PlayerScene()
	{
		PlayerNeeds();
		MakePlayer(new Vector3(0, 1, 0));
		Solid<BoxCollider>("Floor", new Vector3(0, -0.5f, 4.5f), new Vector3(10, 1, 19));
		zoneLit = Value("ZoneLit", null);
		MakeTriggerZone(new Vector3(0, 1.1f, 5), new Vector3(4, 2, 2), zoneLit);
		buttonState = Value("ButtonState", null);
		buttonHover = Value("ButtonHover", null);
		button = MakeButton("Button", new Vector3(0, 1.7f, 16), buttonState, buttonHover).gameObject;
		Add<Animation>(button);
		Add<ClickPlayAnim>(button);
		checkpoint = Node("Checkpoint", null, new Vector3(0, 1, 0)).transform;
		MakeRespawnZone(new Vector3(0, 1.1f, 4.5f), new Vector3(10, 2, 19), checkpoint);
		Add<Respawn>(Solid<BoxCollider>("Pit", new Vector3(0, -10, 16), new Vector3(60, 2, 60), true).gameObject);
		var debug = Node("Debug");
		debugOn = Value("DebugOn", debug.transform);
		Add<DebugMode>(debug, d => d.onDebugMode = debugOn);
		Add<DebugConsole>(debug);
		Add<PlaytestKeys>(debug);
		MakeTouchables();
	}

	// Job 6's other things to look at, click, carry and meet.
	static void MakeTouchables()
	{
		var panel = new Vector3(0.8f, 0.8f, 0.2f);
		signLit = Value("SignLit", null);
		Add<RolloverInterpolation>(Solid<BoxCollider>("Sign", new Vector3(2, 1.7f, 12), panel).gameObject, r => { r.interpolators.Add(signLit); r.onCrosshair = true; });
		var b = Solid<BoxCollider>("CursorButton", new Vector3(3, 1.7f, 12), panel).gameObject;
		Add<Animation>(b);
		cursorButton = Add<CursorButton>(b, c => c.type = CursorButton.Type.Toggle);
		watcher = Solid<SphereCollider>("Watcher", new Vector3(4, 1.7f, 12), Vector3.zero).transform;
		watcher.tag = "Landmark";
		Add<FacePlayer>(watcher.gameObject);
		lantern = Add<AttachTo>(Node("Lantern"), a => a.parent = player.transform.Find("Camera")).transform;
		Add<HorizontalRotationSnap>(lantern.gameObject, h => { h.snapTag = "Landmark"; h.speed = 90; h.skip = 0.5f; });
		var rail = Node("GuideRail", null, new Vector3(-4.8f, 0, 0)).transform;
		guide = Add<FollowPlayerAlongLine>(Node("Guide", rail), f => { f.pointA = Node("A", rail, new Vector3(0, 0, -4)).transform; f.pointB = Node("B", rail, new Vector3(0, 0, 13)).transform; }).transform;
		guideLight = Add<FollowPlayerVertically>(Node("Light", guide), f => { f.minY = 0.5f; f.maxY = 8; }).transform;
		teleportCharge = Value("TeleportCharge", null, i => i.time = 1);
		MakeTriggerZone(new Vector3(0, 1.1f, -3.5f), new Vector3(2, 2, 2), teleportCharge).name = "TeleportPad";
		Add<PlayerTeleport>(Node("TeleportTarget", null, new Vector3(-108, 5, 0)), t => t.interpolator = teleportCharge);
	}

	// What the player needs from the audio, menus and logic parts, built here only when those parts have not.
	static void PlayerNeeds()
	{
		var settings = roots.Find(g => g.GetComponent<Settings>() != null).transform;
		foreach (var name in new[] { "Autorun", "MouseInvertY" })
			if (settings.Find(name) == null) Value(name, settings);
		if (Built<SceneManager>() == null) MakeSceneManager();
		if (Built<GamePdSlotManager>() == null) Add<GamePdSlotManager>(Node("GamePd"));
		if (Built<Hud>() == null)
		{
			var hud = Node("Hud");
			Add<Hud>(hud, h => { h.hudCamera = Add<Camera>(Node("HudCamera", hud.transform)); h.hudActiveInterpolator = Value("HudActive", hud.transform); });
		}
		if (Built<NotificationDisplay>() == null) MakeNotification();
	}

	/// <summary>The player: a character controller walked by input, the world's synth track that follows its walking,
	/// its camera (the main one), the cursor that aims and clicks, and the "Player" and "PlayerGrounded" contact
	/// triggers that zones answer to.</summary>
	public static Player MakePlayer(Vector3 at)
	{
		var p = Node("Player", null, at);
		Add<CharacterController>(p, c => c.radius = 0.4f);
		var body = Add<FractCharacterController>(p);
		Add<SynthWorld>(p);
		Add<PlayerInputController>(p);
		var cam = Node("Camera", p.transform, new Vector3(0, 0.7f, 0));
		cam.tag = "MainCamera";
		Add<Camera>(cam);
		listener = Add<GamePdAudioListener>(cam);
		if (hud != null) { hud.transform.parent = cam.transform; hud.transform.localPosition = Vector3.zero; }
		var aim = Node("CursorDirection", p.transform, new Vector3(0, 0.7f, 0));
		var inAir = Value("InAir", p.transform);
		var grounded = Value("Grounded", p.transform);
		MakeCursor(p, aim.transform, inAir);
		Add<ContactTrigger>(Solid<CapsuleCollider>("PlayerTrigger", Vector3.zero, Vector3.zero, true, p.transform).gameObject, t => t.triggerName = "Player");
		Add<ContactTrigger>(Solid<CapsuleCollider>("PlayerGroundedTrigger", Vector3.zero, Vector3.zero, true, p.transform).gameObject, t => { t.triggerName = "PlayerGrounded"; t.conditionInterpolators.Add(grounded); });
		var death = Value("Death", p.transform, i => i.time = 0.5f);
		return player = Add<Player>(p, x => {
			x.deathInterpolator = death;
			x.jumpInterpolators = new List<Interpolator> { inAir };
			x.groundedInterpolators = new List<Interpolator> { grounded };
			x.characterController = body;
		});
	}

	// The Cursor aiming along direction; each of its looks is one blank texture.
	static Cursor MakeCursor(GameObject g, Transform direction, Interpolator jump)
	{
		var look = new Cursor.AnimatedCursor { foreground = new List<Texture2D> { new Texture2D(32, 32) }, background = new List<Texture2D> { new Texture2D(32, 32) } };
		return Add<Cursor>(g, c => {
			c.cursorDirection = direction;
			c.jumpInterpolator = jump;
			c.exploreTextures = c.cursorTextures = c.hoverTextures = c.dragHorizontalTextures = c.dragVerticalTextures = look;
		});
	}

	/// <summary>A collider on its own object: a box of that size, or a player-sized capsule.</summary>
	public static T Solid<T>(string name, Vector3 at, Vector3 size, bool trigger = false, Transform parent = null) where T : Collider
	{
		return Add<T>(Node(name, parent, at), c => {
			c.isTrigger = trigger;
			var box = c as BoxCollider;
			if (box != null) box.size = size;
			var capsule = c as CapsuleCollider;
			if (capsule != null) capsule.radius = 0.4f;
		});
	}

	/// <summary>A button clicked with the crosshair: each click steps its interpolator between 0 and 1; hover is 1 while aimed at.</summary>
	public static ClickInterpolation MakeButton(string name, Vector3 at, Interpolator state, Interpolator hover)
	{
		var b = Solid<BoxCollider>(name, at, new Vector3(1, 1, 0.2f)).gameObject;
		return Add<ClickInterpolation>(b, c => { c.interpolators = new List<Interpolator> { state }; c.hoverInterpolators = new List<Interpolator> { hover }; });
	}

	/// <summary>A value's own object made a control that the crosshair touches, a box (by default a small one) at that
	/// place: slid sideways over its range (0 to 1), or clicked to step it.</summary>
	public static Interpolator Touch(Interpolator i, Vector3 at, bool slide, Vector3? size = null)
	{
		i.transform.localPosition = at;
		Add<BoxCollider>(i.gameObject, b => b.size = size ?? new Vector3(0.25f, 0.25f, 0.05f));
		if (slide) Add<SlideInterpolation>(i.gameObject, c => { c.interpolators.Add(i); c.steps = 1; });
		else Add<ClickInterpolation>(i.gameObject, c => c.interpolators.Add(i));
		return i;
	}

	/// <summary>A zone counting what stands in it (on "Ignore Raycast", so clicks pass through it).</summary>
	public static TriggerInterpolation MakeTriggerZone(Vector3 at, Vector3 size, Interpolator lit)
	{
		var z = Solid<BoxCollider>("TriggerZone", at, size, true).gameObject;
		z.layer = LayerMask.NameToLayer("Ignore Raycast");
		return Add<TriggerInterpolation>(z, t => t.interpolators = new List<Interpolator> { lit });
	}

	public static RespawnZone MakeRespawnZone(Vector3 at, Vector3 size, Transform respawnPoint)
	{
		return Add<RespawnZone>(Solid<BoxCollider>("RespawnZone", at, size, true).gameObject, r => r.respawnPoint = respawnPoint);
	}

	static partial void PlayerStatus(List<string> parts)
	{
		if (player == null) return;
		Vector3 p = player.transform.position;
		Vector2 c = Cursor.CursorPosition;
		var anim = button != null ? button.GetComponent<Animation>().lastPlayed : null;
		var shown = Object.FindObjectsOfType(typeof(NotificationDisplay));
		var note = shown.Length > 0 ? ((NotificationDisplay)shown[0]).textMesh.text : null;
		parts.Add(string.Format(CultureInfo.InvariantCulture, "player ({0:0.0}, {1:0.0}, {2:0.0}) {3}, death {4:0.00}, {5} ({6:0}, {7:0}), zone {8:0.0}, button {9:0.0} hover {10:0.0}{11}, debug {12}{13}",
			p.x, p.y, p.z, player.characterController.Grounded ? "grounded" : "in air", player.deathInterpolator.Value,
			Cursor.GetCursorMode() == Cursor.CursorMode.Fixed ? "crosshair" : Cursor.GetCursorMode().ToString().ToLower() + " cursor", c.x, c.y,
			zoneLit.Value, buttonState.Value, buttonHover.Value, anim != null ? " anim " + anim : "", DebugMode.IsOn() ? "on" : "off",
			!string.IsNullOrEmpty(note) ? ", note '" + note + "'" : ""));
		TouchStatus(parts);
	}

	static void TouchStatus(List<string> parts)
	{
		if (lantern == null) return;
		parts.Add(string.Format(CultureInfo.InvariantCulture, "sign {0:0.0}, cursor button {1} ({2}), lantern on {3} facing {4:0} (view {5:0}), watcher facing {6:0}, guide z {7:0.0} height {8:0.0}, pad {9:0.00}",
			signLit.Value, cursorButton.GetToggleState() ? "on" : "off", cursorButton.GetComponent<Animation>().lastPlayed ?? "-", lantern.parent.name, lantern.eulerAngles.y,
			lantern.parent.eulerAngles.y, watcher.eulerAngles.y, guide.position.z, guideLight.position.y, teleportCharge.Value));
	}
}
