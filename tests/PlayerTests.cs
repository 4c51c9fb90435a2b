// Jobs 6 and 20: walking, looking and touching things, and the debug tools, in the example's scene.
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

namespace GameTests;
using Assert = Xunit.Assert;

/// <summary>
/// The constructor builds the logic and the player scene but does not activate them. Each test adds
/// its own objects first and then calls Scene.Activate.
/// </summary>
public class PlayerTests : World
{
	public PlayerTests()
	{
		// Static fields outlive each test instance, so debug mode is set off through reflection
		// before every test.
		typeof(DebugMode).GetField("on", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
		InputManager.InputActive = true;
		Scene.BuildLogic();
		Scene.PlayerScene();
	}

	static Vector3 At { get { return Scene.player.transform.position; } }

	/// <summary>
	/// This passes within 0.05 units, and the failure message gives both positions.
	/// </summary>
	static void Near(Vector3 expected) { Assert.True((At - expected).magnitude < 0.05f, At + " is not at " + expected); }

	static void Press(KeyCode key) { Input.SetKey(key, true); Frames(1); Input.SetKey(key, false); Frames(1); }

	static void Interact() { Input.SetButton("Interact", true); Frames(1); Input.SetButton("Interact", false); Frames(1); }

	/// <summary>
	/// The forward axis is held for the given time, then zeroed with 0.5 s more so the motion can
	/// stop before the next step.
	/// </summary>
	static void Walk(float seconds) { Input.SetAxis("Vertical", 1); Run(seconds); Input.SetAxis("Vertical", 0); Run(0.5f); }

	static void Click(float x, float y)
	{
		Input.SetMousePosition(new Vector3(x, y, 0));
		Input.SetMouseButton(0, true); Frames(1); Input.SetMouseButton(0, false); Frames(1);
	}

	[Fact]
	public void TheWorldsSynthTrackRaisesItsPadWhileThePlayerWalksAndLowersItWhenItStops()
	{
		PdEngine.Reset();
		Scene.Activate();
		Run(1);
		// Single throws when no "ambient-track~" instance or several exist. Its Name prefixes the
		// receiver names that are checked.
		string track = PdEngine.Instances.Single(i => i.Abstraction == "ambient-track~").Name;
		Assert.Single(PdEngine.Sent(track + "-play"));
		Walk(0.5f);
		// Exactly two pad frequencies are sent: 7040 while walking, then 110 when the player
		// stops.
		Assert.Equal(new[] { 7040f, 110f }, PdEngine.Sent(track + "-set-pad-frequency").Select(m => (float)m.Args[0]));
	}

	[Fact]
	public void WalkOntoTheZoneClickTheButtonFallIntoThePitAndComeBack()
	{
		Scene.Activate();
		Run(1);
		// A 0.8 s walk reaches the zone. One more second passes it and leaves the button hovered.
		Walk(0.8f);
		Assert.Equal(1f, Scene.zoneLit.TargetValue);
		Walk(1f);
		Assert.Equal(0f, Scene.zoneLit.TargetValue);
		Assert.Equal(1f, Scene.buttonHover.TargetValue);
		Click(100, 100); // the locked cursor stays at the centre, on the button looked at
		Assert.Equal("OnActivate", Scene.button.GetComponent<Animation>().lastPlayed);
		Interact();
		Run(0.5f);
		Assert.Equal(1f, Scene.buttonState.TargetValue);
		Walk(1f);
		// Walking on from the button drops the player below y = 0. Two seconds later the player
		// stands grounded at the checkpoint, and the death target is back at 0.
		Assert.True(At.y < 0);
		Run(2);
		Near(Scene.checkpoint.position);
		Assert.True(Scene.player.characterController.Grounded);
		Assert.Equal(0f, Scene.player.deathInterpolator.TargetValue);
	}

	[Fact]
	public void AFreedCursorClicksWhereTheMouseIsAndTheClickLocksItAgain()
	{
		Scene.Activate();
		Run(1);
		// Escape frees and shows the cursor. The first click only takes the cursor again and plays
		// nothing, and the second reaches the button.
		Press(KeyCode.Escape);
		Assert.False(Screen.lockCursor);
		Assert.True(Screen.showCursor);
		Click(100, 100);
		Assert.Null(Scene.button.GetComponent<Animation>().lastPlayed);
		Assert.True(Screen.lockCursor);
		Click(100, 100);
		Assert.Equal("OnActivate", Scene.button.GetComponent<Animation>().lastPlayed);
	}

	[Fact]
	public void TheListenerOnTheCameraSendsWhereThePlayerWalksAndFaces()
	{
		PdEngine.Reset();
		Scene.Activate();
		Run(1);
		string listener = PdEngine.Instances.Single(i => i.Abstraction == "audio-listener").Name;
		Walk(0.5f);
		Input.SetAxis("Mouse X", 6); Run(1); Input.SetAxis("Mouse X", 0); Run(1);
		var cam = Camera.main.transform;
		// Cast<float> throws InvalidCastException if one of the first four arguments is not a
		// boxed float.
		Assert.Equal(new[] { cam.position.x, cam.position.y, cam.position.z, cam.eulerAngles.y }, PdEngine.Sent(listener + "-transform").Last().Args.Take(4).Cast<float>());
		// This shows the walk and turn really moved the camera, so the equality above is not met
		// at the start position.
		Assert.True(cam.position.z > 2 && cam.eulerAngles.y > 30, cam.position + " " + cam.eulerAngles);
	}

	// The crosshair put on a point, as the look turned there would put it.
	static void Aim(Vector3 at)
	{
		var target = new GameObject("Aim").transform;
		target.position = at;
		// The look turns to the target at once over two frames, then FreeLook hands it back to the
		// mouse for one frame.
		Cursor.LookAtInstantly(target);
		Frames(2);
		Cursor.FreeLook();
		Frames(1);
	}

	/// <summary>
	/// Only the horizontal direction counts. For example, (1, 5, 0) gives 90.
	/// </summary>
	static float Yaw(Vector3 direction) { return Quaternion.LookRotation(new Vector3(direction.x, 0, direction.z)).eulerAngles.y; }

	[Fact]
	public void TheLeverDraggedFollowsTheCursorAndLetGoSnapsToItsStep()
	{
		Scene.Activate();
		Run(1);
		// At z = 7 the player is close enough to take the lever.
		Scene.player.transform.position = new Vector3(0, 1, 7);
		Aim(Scene.lever.transform.position);
		Input.SetButton("Interact", true);
		Input.SetAxis("Mouse X", 5);
		// After 24 frames of Mouse X at 5 with Interact held, the lever is held, targets step 2,
		// and its target is not 0.5 because it still follows the cursor. After release it settles
		// at 0.5, which is step 2 at 0.25 per step.
		Frames(24);
		Input.SetAxis("Mouse X", 0);
		Run(0.5f);
		Assert.Equal(1f, Scene.leverMoving.Value);
		Assert.Equal(2f, Scene.leverSteps.TargetValue);
		Assert.NotEqual(0.5f, Scene.lever.TargetValue);
		Input.SetButton("Interact", false);
		Run(1);
		Assert.Equal(0.5f, Scene.lever.Value, 3);
	}

	[Fact]
	public void TheThingsAroundThePlayerAnswerItsLookClickAndWalk()
	{
		Scene.Activate();
		Run(1);
		Scene.player.transform.position = new Vector3(0, 1, 7);
		Run(0.5f);
		var eye = Camera.main.transform;
		// The lantern hangs from the camera, the guide keeps the player's z and the guide light
		// sits at eye height. The watcher faces the eye, and precision 0 compares whole degrees.
		Assert.Same(eye, Scene.lantern.parent);
		Assert.Equal(7f, Scene.guide.position.z, 1);
		Assert.Equal(eye.position.y, Scene.guideLight.position.y, 2);
		Assert.Equal(Yaw(eye.position - Scene.watcher.position), Scene.watcher.eulerAngles.y, 0);

		Aim(GameObject.Find("Sign").transform.position);
		Assert.Equal(1f, Scene.signLit.TargetValue);

		// With the HUD on, Interact on the button looked at toggles it and plays ButtonUp. Turning
		// the HUD off afterwards leaves the sign unlit.
		Aim(Scene.cursorButton.transform.position);
		Hud.IsActive = true;
		Frames(1);
		Interact();
		Assert.True(Scene.cursorButton.GetToggleState());
		Assert.Equal("ButtonUp", Scene.cursorButton.GetComponent<Animation>().lastPlayed);
		Hud.IsActive = false;
		Assert.Equal(0f, Scene.signLit.TargetValue);

		// Aiming 0.3 left of the watcher points the lantern at the watcher. It differs from the
		// eye's yaw by more than 2 degrees, so it follows the target and not the camera.
		Aim(Scene.watcher.position + new Vector3(-0.3f, 0, 0));
		Run(1);
		Assert.Equal(Yaw(Scene.watcher.position - eye.position), Scene.lantern.eulerAngles.y, 0);
		Assert.True(System.Math.Abs(Mathf.DeltaAngle(eye.eulerAngles.y, Scene.lantern.eulerAngles.y)) > 2);
	}

	[Fact]
	public void ThePadTeleportsThePlayerOntoTheWorldsPlatformWhichCarriesIt()
	{
		Scene.BuildWorld();
		Scene.Activate();
		Run(1);
		Assert.Equal(0f, Scene.beaconOn.TargetValue);
		// The player stands on the pad and is grounded four seconds later. The offset from the
		// platform is then kept within 0.2 while the platform moves more than 0.5.
		Scene.player.transform.position = new Vector3(0, 1, -3.5f);
		Run(4);
		Assert.True(Scene.player.characterController.Grounded);
		Vector3 from = Scene.platform.position, onIt = At - from;
		Run(3);
		Assert.True((Scene.platform.position - from).magnitude > 0.5f);
		Assert.True((At - Scene.platform.position - onIt).magnitude < 0.2f);
		Assert.Equal(1f, Scene.beaconOn.TargetValue);
		// Precision 3 compares to three decimal places.
		Assert.Equal(DayNightCycle.CurrentTime, Scene.timeOfDay.TargetValue, 3);
		// The screen effect's phosphor from its own curve, at the opacity of the HUD that is off.
		Assert.Equal(Scene.screenEffect.phosphorAmount.Evaluate(0), Scene.ScreenMaterial().GetFloat("phosphorAmount"), 3);
	}

	[Fact]
	public void DebugModeScreenshotRespawnKeyAndFlying()
	{
		Scene.Activate();
		Run(1);
		// Backspace alone leaves debug mode off. With Period and Alpha1 held, it turns it on and
		// the overlay shows the frame time at 60 fps.
		Press(KeyCode.Backspace);
		Assert.False(DebugMode.IsOn());
		Input.SetKey(KeyCode.Period, true); Input.SetKey(KeyCode.Alpha1, true);
		Press(KeyCode.Backspace);
		Assert.True(DebugMode.IsOn());
		Assert.Equal(new[] { "DEBUG MODE ENABLED", "Frame time: 0.01666667 (60 fps)" }, GUI.Labels.Select(l => l.text));
		DebugConsole.Print("saved\nok");
		Cursor.SetFrozen(true); Screen.lockCursor = false; // the mouse freed, as a menu frees it
		Click(10, Screen.height - 70); // the overlay's console toggle
		Assert.Equal(new[] { "saved", "ok" }, GUI.Labels.Skip(GUI.Labels.Count - 2).Select(l => l.text)); // the log's last lines
		// Holding R for 0.1 s moves the player to a z between 9 and 11. K then returns the player
		// to the checkpoint.
		Input.SetKey(KeyCode.R, true); Run(0.1f); Input.SetKey(KeyCode.R, false); Frames(1);
		Assert.InRange(At.z, 9f, 11f);
		Press(KeyCode.K);
		Near(Scene.checkpoint.position);

		string folder = Path.Combine(GameState.SavePath, "Screenshots");
		Press(KeyCode.F12);
		// Single fails if the pattern matches no file or several. The file is deleted so the
		// folder holds no earlier shot for the next run.
		string shot = Assert.Single(Directory.GetFiles(folder, "Screenshot_*_x0y2z0.png"));
		File.Delete(shot);
		Assert.Equal("SCREENSHOT TAKEN", ((NotificationDisplay)Object.FindObjectsOfType(typeof(NotificationDisplay))[0]).textMesh.text);

		Press(KeyCode.Backspace);
		// Once on, Backspace alone turns debug mode off again, and debugOn targets 0.
		Assert.False(DebugMode.IsOn());
		Assert.Equal(0f, Scene.debugOn.TargetValue);
	}

	[Fact]
	public void AClickReachesOnlyWhatTheRayHitsOnTheRightLayer()
	{
		// The shield stands between the player and the button. On Ignore Raycast it lets the
		// Interact through, and the button's state goes to 1.
		var shield = Scene.Solid<BoxCollider>("Shield", new Vector3(0, 1.7f, 5), new Vector3(2, 2, 0.2f)).gameObject;
		shield.layer = LayerMask.NameToLayer("Ignore Raycast");
		var hologram = Scene.Value("Hologram", null);
		var hudButton = Scene.MakeButton("HudButton", new Vector3(0, 0, 5), hologram, Scene.Value("HologramHover", null));
		hudButton.gameObject.layer = LayerMask.NameToLayer("Hologram");
		hudButton.onCursor = true;
		Scene.Activate();
		Run(1);
		Interact();
		Run(0.5f);
		Assert.Equal(1f, Scene.buttonState.TargetValue);

		// On layer 0 the shield blocks the ray: hover drops to 0 and Interact changes nothing.
		shield.layer = 0;
		Run(0.1f);
		Assert.Equal(0f, Scene.buttonHover.TargetValue);
		Interact();
		Assert.Equal(1f, Scene.buttonState.TargetValue);
		shield.layer = LayerMask.NameToLayer("Ignore Raycast");

		// With the HUD on, Interact reaches the button on the Hologram layer, sets its value to 1
		// and leaves the world button alone.
		Hud.IsActive = true;
		Interact();
		Assert.Equal(1f, hologram.TargetValue);
		Assert.Equal(1f, Scene.buttonState.TargetValue);
	}

	[Fact]
	public void TriggersCountWhatComesInAndGoesOut()
	{
		var zone = Scene.MakeTriggerZone(new Vector3(-3, 1.1f, 10), new Vector3(3, 2, 3), Scene.Value("Count", null));
		// The zone's count never goes above two.
		zone.maxObjectCount = 2;
		// What is not a body (a Rigidbody or a CharacterController) raises no trigger events: the crate falls, the keys are carried.
		var crate = Scene.Solid<BoxCollider>("Crate", new Vector3(-3, 10, 30), Vector3.one).transform;
		Scene.Add<Rigidbody>(crate.gameObject);
		// The keys are children of this CharacterController.
		var carrier = Scene.Add<CharacterController>(Scene.Node("Carrier", null, new Vector3(-40, 0, 0))).transform;
		var lockOpen = Scene.Value("LockOpen", null);
		var power = Scene.Value("Power", null, i => i.initialValue = 1);
		var door = Scene.Node("Lock", null, new Vector3(-20, 1, 0));
		// The lock opens on contact with triggers named "Key", and only while power is 1.
		Scene.Add<ContactTrigger>(door, c => { c.activatedBy = "Key"; c.interpolators.Add(lockOpen); c.conditionInterpolators.Add(power); });
		Scene.Add<Subtrigger>(Scene.Solid<BoxCollider>("Keyhole", Vector3.zero, Vector3.one, true, door.transform).gameObject);
		var keys = new Transform[2];
		// The keys are zero-size trigger spheres named "Key", each placed 5 units higher than the
		// one before.
		for (int i = 0; i < 2; i++)
			keys[i] = Scene.Add<ContactTrigger>(Scene.Solid<SphereCollider>("Key" + i, new Vector3(-20, 10 + i * 5, 0), Vector3.zero, true, carrier).gameObject, c => c.triggerName = "Key").transform;
		Scene.Activate();
		Run(1);

		// The player entering gives 1, the crate falling in gives 2, and the player leaving gives
		// 1 again.
		Scene.player.transform.position = new Vector3(-3, 1, 10);
		Run(0.5f);
		Assert.Equal(1f, zone.interpolators[0].TargetValue);
		crate.position = new Vector3(-3, 1, 11);
		Run(0.5f);
		Assert.Equal(2f, zone.interpolators[0].TargetValue);
		Scene.player.transform.position = new Vector3(0, 1, 0);
		Run(0.5f);
		Assert.Equal(1f, zone.interpolators[0].TargetValue);

		// Both keys open the lock, and it stays open with one removed. Power at 0 closes it and
		// power at 1 reopens it. Removing the last key closes it.
		keys[0].position = keys[1].position = door.transform.position;
		Run(0.5f);
		Assert.Equal(1f, lockOpen.TargetValue);
		keys[0].position = new Vector3(-20, 10, 0);
		Run(0.5f);
		Assert.Equal(1f, lockOpen.TargetValue);
		power.MoveTo(0);
		Run(0.5f);
		Assert.Equal(0f, lockOpen.TargetValue);
		power.MoveTo(1);
		Run(0.5f);
		Assert.Equal(1f, lockOpen.TargetValue);
		keys[1].position = new Vector3(-20, 15, 0);
		Run(0.5f);
		Assert.Equal(0f, lockOpen.TargetValue);
	}

	[Fact]
	public void DeathMovesThePlayerToTheRespawnPointAndHomeOverridesItOnce()
	{
		var homeSet = Scene.Value("HomeSet", null);
		var home = Scene.Add<PlayerHome>(Scene.Node("Home", null, new Vector3(-3, 1, 3)), h => h.interpolator = homeSet);
		Scene.Activate();
		Run(1);
		// The checkpoint is moved before the death, so the respawn must read its current position.
		Scene.checkpoint.position = new Vector3(2, 1, 2);
		Scene.player.transform.position = new Vector3(0, 1, 9);
		Scene.player.RespawnInstantly();
		Frames(2);
		Near(Scene.checkpoint.position);
		Assert.Equal(0f, Camera.main.transform.eulerAngles.x, 1); // level at once, not swinging back from the jump's offset

		// Once home is set, ReturnToHome sends the player there. A later K goes to the checkpoint
		// again, so home overrides the respawn only once.
		homeSet.MoveTo(1);
		Scene.player.ReturnToHome();
		Frames(2);
		Near(home.transform.position);
		Run(1);
		Press(KeyCode.K);
		Near(Scene.checkpoint.position);
	}

	[Fact]
	public void OnAFirstStartThePlayerFollowsTheIntroWithInputOff()
	{
		// ResetIntro makes this start count as a first one. The follow value runs linearly over
		// one second, so at 0.5 s input is off, the cursor is hidden and the player is at the
		// path. By 2 s input is on, the cursor is fixed and the intro counts as shown.
		Intro.ResetIntro();
		var path = Scene.Node("IntroPath", null, new Vector3(0, 1, -5));
		var follow = Scene.Value("IntroFollow", path.transform, i => { i.time = 1; i.linear = true; });
		Scene.Add<Intro>(path, i => { i.followInterpolator = follow; i.followTransform = path.transform; i.followLookTransform = Scene.button.transform; });
		Scene.Activate();
		Run(0.5f);
		Assert.False(InputManager.InputActive);
		Assert.Equal(Cursor.CursorMode.Hidden, Cursor.GetCursorMode());
		Near(path.transform.position);
		Run(1.5f);
		Assert.True(InputManager.InputActive);
		Assert.True(Intro.AlreadyShown);
		Assert.Equal(Cursor.CursorMode.Fixed, Cursor.GetCursorMode());
	}
}
