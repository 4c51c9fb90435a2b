// Jobs 17 and 1: the sound of the world through GamePd and its engine stand-in, and the scene's start and close.
namespace GameTests;

using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using Assert = Xunit.Assert;

public class AudioTests : World
{
	/// <summary>
	/// xUnit builds a new instance for every test, so PdEngine's shared record is reset before each
	/// one.
	/// </summary>
	public AudioTests() { PdEngine.Reset(); }

	// The audio part's scene with a half-second chime near the player.
	static SampledSound BuildScene()
	{
		Scene.BuildLogic();
		Scene.AudioScene();
		var chime = Scene.MakeSound("Chime", new Vector3(0, 1, 5), "samples/chime.wav", 0.5f);
		// The least of the Menus and Player parts: the HUD that closing a scene switches off, and the player the chime's proximity check asks for.
		var hud = Scene.Node("Hud");
		Scene.Add<Hud>(hud, h => h.hudActiveInterpolator = Scene.Value("HudActive", hud.transform));
		var p = Scene.Node("Player");
		Scene.Add<Player>(p, x => { x.deathInterpolator = Scene.Value("Death", p.transform); x.jumpInterpolators = new List<Interpolator>(); x.groundedInterpolators = new List<Interpolator>(); });
		Scene.Activate();
		return chime;
	}

	static GamePdComponent Patch()
	{
		var c = new GameObject("Patch").AddComponent<GamePdComponent>();
		c.Create("patch~");
		return c;
	}

	/// <summary>
	/// Counts every engine instance except those on the "playground" canvas; the scene-start test
	/// reads this count at each event.
	/// </summary>
	static List<PdInstance> Patches() { return PdEngine.Instances.FindAll(i => i.Canvas != "playground"); }

	/// <summary>
	/// Find gives null when no instance has the component's name, so this throws for a component
	/// the engine holds no instance of.
	/// </summary>
	static string SlotOf(GamePdComponent c) { return PdEngine.Instances.Find(i => i.Name == c.GetComponentName()).Canvas; }

	[Fact]
	public void ASampledSoundPlaysThroughAPooledVoiceThatGoesBackWhenTheEngineSaysStopped()
	{
		var chime = BuildScene();
		Run(0.2f);
		var pool = Scene.sampleManager.MonoPool;
		string sample = Scene.sampleManager.GetSampleComponent(chime.sample).GetComponentName();
		// The loaded value matches the 0.5 s given to MakeSound, compared to 3 decimal places.
		Assert.Equal(0.5f, PdEngine.Loaded[sample], 3);
		// Cleared so that Messages[0] is the first message the Play call sends.
		PdEngine.Messages.Clear();

		chime.Play();
		// Taking one voice leaves 7, so the mono pool held 8; it is back to 8 at the end.
		Assert.Equal(7, pool.Count);
		// The voice's name is the first receiver with its "-use-transform" suffix removed; every
		// later receiver is that name, a hyphen and a command.
		string voice = PdEngine.Messages[0].Receiver.Replace("-use-transform", "");
		Assert.Equal(new[] { "use-transform", "transform", "set-sample", "set-speed", "set-speed-variation", "set-channel", "set-gain",
			"set-rolloff-type", "set-rolloff-max", "set-pan-amount", "set-reverb-gain", "set-delay-gain", "play" },
			PdEngine.Messages.Select(m => m.Receiver.Substring(voice.Length + 1)));
		Assert.Equal(sample, PdEngine.Sent(voice + "-set-sample")[0].Args[0]);
		// The first three arguments are the chime's position (0, 1, 5).
		Assert.Equal(new object[] { 0f, 1f, 5f, 0f, 0f }, PdEngine.Sent(voice + "-transform")[0].Args);

		// 0.4 s after Play, which is under the 0.5 s chime, the voice is still held.
		Run(0.4f);
		Assert.Equal(7, pool.Count);
		// After 0.6 s in all the sample has ended, a single stopped message is recorded, and the
		// voice returns to the pool.
		Run(0.2f);
		Assert.Single(PdEngine.Sent(voice + "-stopped"));
		Assert.Equal(8, pool.Count);
	}

	[Fact]
	public void TheSceneStartsInOrderAndTheDoorFadesItOutUninitialisesAndBuildsTheNextScene()
	{
		Interpolator inWorld = null;
		Engine.RegisterScene("world2", () => {
			Scene.BuildLogic();
			Scene.AudioScene();
			inWorld = Scene.Value("InWorld", null);
			Scene.Add<InSceneInterpolator>(Scene.Node("WorldCheck"), c => { c.scene = SceneManager.Scene.SynthWorld; c.inSceneInterpolators.Add(inWorld); });
			Scene.Activate();
		});
		var door = Scene.MakeDoor("WorldDoor", new Vector3(0, 1, 20), SceneManager.Scene.SynthWorld);
		BuildScene();
		var first = Scene.sceneManager;
		var order = new List<string>();
		first.LoadGame += () => order.Add("load game, patches " + Patches().Count);
		first.InitializationDone += () => order.Add("done, patches " + Patches().Count);
		first.UninitializeAudio += () => order.Add(string.Format("uninitialise, fade {0}, fade-outs {1}, scene '{2}'", first.fadeInterpolator.Value, PdEngine.FadeOuts, Application.loadedLevelName));
		Run(0.1f);
		// Where keeps an entry only when it differs from the one before it, so runs of the same
		// abstraction collapse: for example, [a, a, b, b, c] becomes [a, b, c].
		var made = Patches().Select(i => i.Abstraction).ToList();
		Assert.Equal(new[] { "synth-network", "one-shot-mono~", "one-shot-stereo~", "looper-stereo~", "synth-component~", "sample" },
			made.Where((a, i) => i == 0 || made[i - 1] != a));
		Assert.True(first.Playing);

		// Driving the door's interpolator to 1 opens it, and the 3 s run covers the fade out, the
		// load and the next scene's start.
		door.widget.Interpolator.MoveTo(1);
		Run(3f);
		// LoadGame saw 1 patch and InitializationDone saw 31. Uninitialising came after the fade
		// reached 0, with one engine fade-out, and while no level name was set yet.
		Assert.Equal(new[] { "load game, patches 1", "done, patches 31", "uninitialise, fade 0, fade-outs 1, scene ''" }, order);
		Assert.Equal("world2", Application.loadedLevelName);
		Assert.True(SceneManager.Instance.Playing);
		// The next scene's check saw SynthWorld as current, so the door's scene is the one
		// registered as "world2".
		Assert.Equal(1, inWorld.Value);
	}

	[Fact]
	public void ADestroyedPlayingSceneUninitialisesAndExitQuitsAfterTheFadeIgnoringASecondRequest()
	{
		int built = 0, uninitialised = 0;
		Engine.RegisterScene("Studio", () => built++);
		BuildScene();
		Scene.sceneManager.UninitializeAudio += () => uninitialised++;
		Run(0.1f);
		// Loading a scene directly through the engine uninitialises the playing scene at once,
		// before any run.
		Engine.LoadScene("Studio");
		Assert.Equal(1, uninitialised);

		BuildScene();
		Scene.sceneManager.UninitializeAudio += () => uninitialised++;
		Run(0.1f);
		// Exit is asked first, so the Studio request that follows during its fade is ignored: the
		// count of builds stays at the 1 from the first half.
		Scene.sceneManager.LoadScene(SceneManager.Scene.Exit);
		Scene.sceneManager.LoadScene(SceneManager.Scene.Studio);
		Run(2f);
		Assert.False(Engine.Running);
		Assert.Equal(1, built);
		Assert.Equal(2, uninitialised);
		Assert.Equal(1, PdEngine.FadeOuts);
	}

	[Fact]
	public void TheEndOfGameMenuOpensWhenItsTriggerReachesTheEndAndItsExitButtonQuits()
	{
		var trigger = Scene.Value("End", null);
		GUIStyle continueStyle = new GUIStyle(), exitStyle = new GUIStyle();
		continueStyle.normal.background = exitStyle.normal.background = new Texture2D(100, 40);
		Scene.Add<EndOfGameMenu>(Scene.Node("EndMenu"), e => {
			e.triggerInterpolator = trigger;
			e.mouseCursor = new Texture2D(8, 8);
			e.background = new Texture2D(400, 300);
			e.continueStyle = continueStyle;
			e.exitStyle = exitStyle;
		});
		Scene.Activate();
		// One frame lets the menu start before its trigger jumps to the end.
		Frames(1);
		trigger.WarpTo(1);
		Run(1f);
		Assert.True(EndOfGameMenu.endOfGameMenuOn);
		// The exit button sits at this offset from the menu's centre in GUI coordinates, which
		// grow downwards. Input positions grow upwards, so y is flipped against Screen.height.
		var exit = MenuUtils.Center() + new Vector2(180, 154);
		Input.SetMousePosition(new Vector3(exit.x, Screen.height - exit.y, 0));
		// The button is pressed for one frame and released in the next, which makes a click.
		Input.SetMouseButton(0, true);
		Frames(1);
		Input.SetMouseButton(0, false);
		Frames(1);
		Assert.False(Engine.Running);
		// Cursor state is static, so it is unfrozen here to keep it from carrying into later
		// tests.
		Cursor.SetFrozen(false);
	}

	// A looper voice's fades and plays, in the order sent.
	static string Fades(string voice) { return string.Join(" ", PdEngine.Messages.Where(m => m.Receiver == voice + "set-fade" || m.Receiver == voice + "play").Select(m => m.ToString().Replace(voice, ""))); }

	[Fact]
	public void AStereoLooperNearThePlayerTakesAVoiceAndFadesInAndGivesItBackWhenThePlayerLeaves()
	{
		BuildScene();
		var looper = Scene.MakeLooper(new Vector3(0, 1, -4), "samples/loop.wav", 2, 2);
		var offset = looper.playbackOffsetInterpolator = Scene.Value("Offset", looper.transform);
		Scene.Activate();
		Run(0.5f);
		var pool = Scene.sampleManager.StereoLooperPool;
		// Taking a voice leaves 10, so the stereo looper pool held 11.
		Assert.Equal(10, pool.Count);
		var stereo = PdEngine.Messages.Single(m => m.Receiver.EndsWith("-set-stereo"));
		Assert.Equal(1f, stereo.Args[0]);
		string voice = stereo.Receiver.Replace("set-stereo", "");
		// The voice starts at zero fade, plays, then fades to full.
		Assert.Equal("set-fade list 0 0 play bang set-fade list 1 10", Fades(voice));

		// RefreshAfterMovement makes the teleport count at once; out of range, the voice fades to
		// zero and returns to the pool (11).
		Player.Get().transform.position = new Vector3(0, 0, 20);
		Player.RefreshAfterMovement();
		Run(0.5f);
		Assert.Equal(11, pool.Count);
		Assert.EndsWith("set-fade list 1 10 set-fade list 0 0", Fades(voice));
		// The offset is changed before the player comes back, and the looper takes a voice again
		// (10).
		offset.WarpTo(0.5f);
		Player.Get().transform.position = Vector3.zero;
		Player.RefreshAfterMovement();
		Run(0.5f);
		Assert.Equal(10, pool.Count);
		// Destroying the looper returns its voice after one frame.
		Object.Destroy(looper.gameObject);
		Frames(1);
		Assert.Equal(11, pool.Count);
	}

	[Fact]
	public void LoopersKeepingAVoiceInRangeFadeItOutWhenThePlayerLeavesAndOneFindingThePoolEmptyPlaysWhenThePlayerComesBack()
	{
		BuildScene();
		// The eleven loopers at z = -4 take all eleven stereo voices, and the twelfth, at z = 8,
		// finds the pool empty.
		for (int i = 0; i < 11; i++) Scene.MakeLooper(new Vector3(0, 1, -4), "samples/loop.wav", 0.1f, 2).alwaysUseVoiceWhenInRange = true;
		Scene.MakeLooper(new Vector3(0, 1, 8), "samples/loop.wav", 0.1f, 2).alwaysUseVoiceWhenInRange = true;
		Scene.Activate();
		Run(0.5f);
		var pool = Scene.sampleManager.StereoLooperPool;
		// Eleven voices are taken and none is left.
		Assert.Equal(0, pool.Count);
		string voice = PdEngine.Messages.First(m => m.Receiver.EndsWith("-set-stereo")).Receiver.Replace("set-stereo", "");
		// The player walks, without a teleport's refresh: into the last looper's reach, out of all, and back to the last alone.
		void Walk(float z) { Player.Get().transform.position = new Vector3(0, 0, z); Run(0.5f); }
		// At z = 2 the last looper is in reach, but the pool stays empty because the eleven
		// loopers are still in range and keep their voices.
		Walk(2);
		Assert.Equal(0, pool.Count);
		// At z = 20 no looper is in range, so all eleven voices fade out and return.
		Walk(20);
		Assert.Equal(11, pool.Count);
		Assert.EndsWith("set-fade list 1 10 set-fade list 0 0", Fades(voice));
		// Only the last looper is in range at z = 8, so it plays on one of the freed voices.
		Walk(8);
		Assert.Equal(10, pool.Count);
	}

	[Fact]
	public void AReleasedSlotIsClearedAndReusedOnlyAfterItsDelay()
	{
		Scene.Add<GamePdSlotManager>(Scene.Node("GamePd"));
		Scene.Activate();
		var a = Patch();
		Patch();
		// Patch a holds slot-0 and the second patch holds slot-1.
		Object.Destroy(a.gameObject);
		Run(0.5f);
		// 0.5 s after the release, slot-0 is still in its delay, so the new patch goes past it to
		// slot-2 while a's instance remains.
		Assert.Equal("slot-2", SlotOf(Patch()));
		Assert.Contains(PdEngine.Instances, i => i.Name == a.GetComponentName());
		// By 1.1 s after the release, a's instance is gone and slot-0 can be reused.
		Run(0.6f);
		Assert.DoesNotContain(PdEngine.Instances, i => i.Name == a.GetComponentName());
		Assert.Equal("slot-0", SlotOf(Patch()));
		// Four patches were created in all, and three messages reached "pd-playground".
		Assert.Equal(3, PdEngine.Sent("pd-playground").Count);
	}

	[Fact]
	public void NumbersGoAsFloatsAndAnAtomicBlockReachesTheEngineWholeAndInOrder()
	{
		GamePd.SendPdMessage("r", "list", 1, "x", 2.5);
		// The int 1 and the double 2.5 both arrive as floats, and the string is left as it is.
		Assert.Equal(new object[] { 1f, "x", 2.5f }, PdEngine.Messages[0].Args);
		GamePd.BeginAtomicMessageBlock();
		GamePd.SendPdMessage("a", "bang");
		// A nested begin opens no second block.
		GamePd.BeginAtomicMessageBlock();
		GamePd.SendPdMessage(new GamePd.Message("b", "float", 2));
		GamePd.EndAtomicMessageBlock();
		GamePd.SendPdMessage("c", "bang");
		// Nothing inside the open block has reached the engine; only "r", sent before it, has.
		Assert.Single(PdEngine.Messages);
		GamePd.EndAtomicMessageBlock();
		Assert.Equal(new[] { "r", "a", "b", "c" }, PdEngine.Messages.Select(m => m.Receiver));
		// "r" went in block 1; "a", "b" and "c" arrive together as block 2 once the outer block
		// ends.
		Assert.Equal(new[] { 1, 2, 2, 2 }, PdEngine.Messages.Select(m => m.Block));
	}

	[Fact]
	public void RecordingQueuesTheEnginesStereoBlocksDroppingThoseThatFindItFullUntilStopped()
	{
		var queue = new LocklessQueue<float[]>(8);
		GamePd.StartRecording(queue);
		GamePd.Process(0.1f); // 4410 frames: four blocks of 1024
		Assert.Equal(4, queue.ReadAvailable);
		// A stereo block of 1024 frames holds 2048 floats.
		Assert.Equal(2048, queue.Dequeue().Length);
		GamePd.Process(0.2f); // eight blocks more, four of which find the queue (7 places) full
		Assert.Equal(7, queue.ReadAvailable);
		GamePd.StopRecording();
		while (queue.ReadAvailable > 0) queue.Dequeue();
		// After StopRecording, processing adds nothing to the drained queue.
		GamePd.Process(0.1f);
		Assert.Equal(0, queue.ReadAvailable);
	}
}
