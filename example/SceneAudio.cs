// The scene's sound: the scene manager and its fade, the Pd slots (whose LateUpdate runs the audio clock), the sample
// pools and the synth network they name, the listener, a chime played by what steps into its zone, and a door (a menu
// button to world2, pressed by stepping into it) that fades the scene out: the chime's zone is at (-3.5, 1, 8), the door
// at (3.5, 1, 8), beside the player's way. The scene's flow: a value that is 1 in world2 (InSceneInterpolator), a door
// to Exit at (3.5, 1, -3) that fades out and quits, and the end-of-game zone at (3.5, 1, 5.5) whose OnGUI menu has its
// continue and exit buttons at GUI (460, 514) and (820, 514) from the top left. A stereo looper behind the player's
// start (0, 1, -4) plays while the player is within 7 of it and gives its voice back beyond 8. The listener is on the
// player's camera (ScenePlayer), and a looped source with its fader stands beside the start (-1.5, 1, -1.5). A marker
// that exists only in the editor's scene is gone after the first frame.
// Messages reaching the Pd engine stand-in are printed ("pd: ..."); a patch made in a slot is one "pd: new" line.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;

public static partial class Scene
{
	public static SceneManager sceneManager;
	public static SampleManager sampleManager;
	public static SynthPuzzleNetwork network;
	public static GamePdAudioListener listener;
	public static SampledSound chime;
	public static SampledSoundLooper looper;
	public static Interpolator inWorld, endOfGame;
	public static AudioLoopFader fader;
	static PdLog pdLog = new PdLog();

	static partial void BuildAudio()
	{
		PdEngine.Log = pdLog;
		AudioScene();
		chime = MakeSound("Chime", new Vector3(-3.5f, 1, 8), "samples/chime.wav", 0.5f);
		MakeDoor("WorldDoor", new Vector3(3.5f, 1, 8), SceneManager.Scene.SynthWorld);
		looper = MakeLooper(new Vector3(0, 1, -4), "samples/loop.wav", 2, 2);
		var loop = Node("LoopFader", null, new Vector3(-1.5f, 1, -1.5f));
		Add<AudioSource>(loop, a => a.clip = new AudioClip { samples = 88200 });
		fader = Add<AudioLoopFader>(loop, f => { f.baseVolume = 0.2f; f.basePitch = 0.75f; f.pitchSemitoneOffset = 12; });
		Add<DestroyOnLoad>(Node("EditorMarker"));
		inWorld = Value("InSynthWorld", null);
		Add<InSceneInterpolator>(inWorld.gameObject, c => { c.scene = SceneManager.Scene.SynthWorld; c.inSceneInterpolators.Add(inWorld); });
		MakeDoor("ExitDoor", new Vector3(3.5f, 1, -3), SceneManager.Scene.Exit);
		endOfGame = Value("EndOfGame", null);
		MakeTriggerZone(new Vector3(3.5f, 1, 5.5f), new Vector3(2, 2, 2), endOfGame);
		Add<EndOfGameMenu>(Node("EndOfGameMenu"), e => {
			e.triggerInterpolator = endOfGame;
			e.mouseCursor = new Texture2D(32, 32);
			e.background = new Texture2D(800, 600);
			e.continueStyle = Style();
			e.exitStyle = Style();
		});
	}

	/// <summary>What each scene holds for its sound; the slot manager wakes before the network makes its patch.</summary>
	public static void AudioScene()
	{
		sceneManager = MakeSceneManager();
		Add<GamePdSlotManager>(Node("GamePd"));
		network = Add<SynthPuzzleNetwork>(Node("SynthPuzzleNetwork"));
		sampleManager = Add<SampleManager>(Node("SampleManager"));
	}

	static SceneManager MakeSceneManager() { return Add<SceneManager>(Node("SceneManager"), s => s.fadeInterpolator = Value("Fade", s.transform)); }

	/// <summary>A sampled sound on a WAV file of that length, written under StreamingAssets/Pd; its zone plays it.</summary>
	public static SampledSound MakeSound(string name, Vector3 at, string file, float seconds)
	{
		var sample = MakeSample(file, seconds);
		var sound = Add<SampledSound>(Node(name, null, at), s => s.sample = sample);
		var zone = Node(name + "Zone", sound.transform);
		zone.layer = LayerMask.NameToLayer("Ignore Raycast");
		Add<BoxCollider>(zone, c => { c.isTrigger = true; c.size = new Vector3(2, 2, 2); });
		Add<Subtrigger>(zone, t => t.enterMessage = "Play");
		return sound;
	}

	/// <summary>A looper of a stereo sample of that length, heard within reach: it plays while the player is within
	/// reach + 5 and lets its voice go beyond reach + 6.</summary>
	public static SampledSoundLooper MakeLooper(Vector3 at, string file, float seconds, float reach)
	{
		var sample = MakeSample(file, seconds, false);
		sample.outputParams.rolloff.maxDistance = reach;
		return Add<SampledSoundLooper>(Node("Looper", null, at), l => l.sample = sample);
	}

	/// <summary>A sample of a WAV file of that length, written under StreamingAssets/Pd.</summary>
	static Sample MakeSample(string file, float seconds, bool mono = true)
	{
		WriteWav(Path.Combine(Path.Combine(Application.streamingAssetsPath, "Pd"), file), seconds, mono ? 1 : 2);
		var sample = ScriptableObject.CreateInstance<Sample>();
		sample.filename = file;
		sample.mono = mono;
		return sample;
	}

	/// <summary>A menu button to a scene whose widget (a prefab, kept under an inactive holder) is pressed by what steps into it.</summary>
	public static MenuButtonToScene MakeDoor(string name, Vector3 at, SceneManager.Scene target)
	{
		var prefabs = new GameObject("Prefabs");
		prefabs.SetActive(false);
		var w = Node(name + "Widget", prefabs.transform);
		var button = Add<MenuButton>(w, b => { b.textMesh = Add<TextMesh>(w); b.interpolator = Add<Interpolator>(w); });
		Add<BoxCollider>(w, c => { c.isTrigger = true; c.size = new Vector3(2, 2, 2); });
		Add<TriggerInterpolation>(w, t => t.interpolators = new List<Interpolator> { button.interpolator });
		var door = Node(name, null, at);
		var spawner = Add<MenuWidgetSpawner>(door, s => { s.widgetPrefab = button; s.text = "To " + target; });
		return Add<MenuButtonToScene>(door, b => { b.widget = spawner; b.target = target; });
	}

	static void WriteWav(string path, float seconds, int channels = 1)
	{
		int bytes = (int)(seconds * 44100) * 2 * channels;
		Directory.CreateDirectory(Path.GetDirectoryName(path));
		using (var w = new BinaryWriter(File.Create(path)))
		{
			w.Write(Encoding.ASCII.GetBytes("RIFF"));
			w.Write(36 + bytes);
			w.Write(Encoding.ASCII.GetBytes("WAVEfmt "));
			w.Write(16); w.Write((short)1); w.Write((short)channels); w.Write(44100); w.Write(88200 * channels); w.Write((short)(2 * channels)); w.Write((short)16);
			w.Write(Encoding.ASCII.GetBytes("data"));
			w.Write(bytes);
			w.Write(new byte[bytes]);
		}
	}

	static partial void AudioStatus(List<string> parts)
	{
		pdLog.Flush();
		if (sceneManager == null || chime == null) return;
		var pool = sampleManager.MonoPool;
		bool loaded = sampleManager.SampleList().Contains(chime.sample.filename) && PdEngine.Loaded.ContainsKey(sampleManager.GetSampleComponent(chime.sample).GetComponentName());
		parts.Add(string.Format(CultureInfo.InvariantCulture, "{4}: fade {0:0.00}, {1} mono voices free, chime {2}loaded, {3} audio fade-outs",
			sceneManager.fadeInterpolator.Value, pool != null ? pool.Count : 0, loaded ? "" : "not ", PdEngine.FadeOuts, sceneManager.CurrentScene));
		var loopers = sampleManager.StereoLooperPool;
		parts.Add(string.Format(CultureInfo.InvariantCulture, "in-scene SynthWorld {0:0}, {1} stereo looper voices free, end menu {2}", inWorld.Value, loopers != null ? loopers.Count : 0, EndOfGameMenu.endOfGameMenuOn ? "on" : "off"));
		// The listener's last transform (x, y, z, yaw, glide in ms) and the fader's loop.
		var heard = listener.GetComponent<GamePdComponent>();
		var moved = heard != null ? PdEngine.Sent(heard.GetComponentName() + "-transform").LastOrDefault() : null;
		parts.Add(string.Format(CultureInfo.InvariantCulture, "listener {0}, fader loop {1}, fade {2:0.00} volume {3:0.00} pitch {4:0.00}", moved != null ? string.Join(" ", moved.Args.Select(a => ((float)a).ToString("0.##", CultureInfo.InvariantCulture)).ToArray()) : "-",
			fader.audio.isPlaying && fader.audio.loop ? "playing" : "stopped", fader.GetFade(), fader.audio.volume, fader.audio.pitch));
	}

	// Prints the engine's messages; the canvas edits that make a patch in a slot become one line, a run of alike ones counted.
	class PdLog : TextWriter
	{
		string last;
		int more;

		public override Encoding Encoding { get { return Encoding.UTF8; } }

		public override void WriteLine(string line)
		{
			var w = line.Split(' ');
			bool canvas = w[1].StartsWith("pd-"), made = canvas && w[1].StartsWith("pd-slot-") && w[2] == "obj";
			if (canvas && !made) return;
			if (made && w[5] == last) { more++; return; }
			Flush();
			if (made) line = "pd: new " + (last = w[5]);
			Console.WriteLine(line);
		}

		public override void Flush()
		{
			if (more > 0) Console.WriteLine("pd: ... " + more + " more " + last);
			last = null;
			more = 0;
		}
	}
}
