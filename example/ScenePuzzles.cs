// The puzzles and the world around them, each solved by input (the player part's player faces +z):
// power bars (x 100): "move Mirror 100 1 10" turns the synth beam onto the receiver, which solves the beam puzzle, whose
// success beam powers two pods (that beam at each other); drum maze (x 130, z 60): walk in at z 52, then onto the four
// drums at z 66, and the walls go down; bass grid (x 100, z -30): from (101.5, 1, -34) press Interact on the second tile
// to turn it and let the signal through (while the tempo plays, a synth plays the notes it writes, a sampler its
// samples); gondolas (z 100): stand on station B (x 40), then A (x 0), then board at z 95; fast travel (z 100): from
// x -8 click the button ahead (at eye height, z 102) to go to x 62, and from x 58 the one there to come back to x -12;
// the world (x -100): day and night, weather nodes, lights and an environment spawner (z 30), a beacon lit within 40 of
// x -100, a value following the time of day, a hovering platform at (-108, 3, 0) to stand on, and a sign at z -6 that
// turns to the player while the player's camera sees it (from z -16, say). The main camera's ScreenEffect draws the
// screen, its noise following the scene's fade.
// What needs the player, the HUD and the SceneManager (built by their own parts) is only built when those are there.
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;

public static partial class Scene
{
	public static PowerNode beamReceiver, podA, podB;
	public static PowerBarSynthPuzzle beamPuzzle;
	public static Transform drumWall;
	public static BassGeneratorNode[] bassTiles;
	public static SequencerState bassNotes, bassSamples;
	public static GondolaNode[] gondolaStops;
	public static FastTravelNode[] travel;
	public static Interpolator[] regions;
	public static EnvironmentSpawner spawner;
	public static Interpolator nightLamp, beaconOn, timeOfDay;
	public static Transform facingSign, platform;
	public static ScreenEffect screenEffect;
	static GameObject prefabs;

	static partial void BuildPuzzles()
	{
		BuildPowerBars();
		BuildBassGrid();
		BuildGondolas();
		BuildWorld();
	}

	/// <summary>An object kept inactive, as a prefab asset: Instantiate copies it into the scene.</summary>
	public static GameObject PuzzlePrefab(string name)
	{
		if (prefabs == null) { prefabs = new GameObject("Prefabs"); prefabs.SetActive(false); }
		return Node(name, prefabs.transform);
	}

	static bool WorldReady() { return Built<Player>() != null && Built<SceneManager>() != null && Built<Hud>() != null; }

	/// <summary>A trigger two high and width wide; the callers keep it clear of the ground, so only what comes in counts.</summary>
	static GameObject PuzzleZone(string name, Transform parent, Vector3 position, float width)
	{
		var g = Node(name, parent, position);
		Add<BoxCollider>(g, b => { b.isTrigger = true; b.size = new Vector3(width, 2, width); });
		return g;
	}

	static void PuzzleGround(Transform parent, Vector3 center, Vector3 size)
	{
		Add<BoxCollider>(Node("Ground", parent, center), b => b.size = size);
	}

	/// <summary>Steam keeps the achievement the first time the solved value stops above 0.</summary>
	public static InterpolatorSteamAchievement Achieve(Interpolator solved, SteamManager.Achievement achievement)
	{
		return Add<InterpolatorSteamAchievement>(solved.gameObject, a => { a.interpolator = solved; a.achievement = achievement; });
	}

	public static void BuildPowerBars()
	{
		var area = Node("PowerBars", null, new Vector3(100, 0, 0)).transform;
		PuzzleGround(area, new Vector3(15, -0.5f, 15), new Vector3(40, 1, 40));
		var beam = PuzzlePrefab("SynthBeam");
		Add<MeshFilter>(beam);
		Add<ParticleEmitter>(beam);
		Add<PowerBarSynthBeam>(beam);
		var splash = PuzzlePrefab("Splash");
		Add<ParticleEmitter>(splash);
		var source = Node("BeamSource", area, new Vector3(0, 1, 0));
		Add<PowerNode>(source, n => n.isPowerSource = true);
		Add<PowerBarSynthBeamCaster>(source, c => { c.beamPrefab = beam; c.splashPrefab = splash; });
		var mirror = Node("Mirror", area, new Vector3(-4, 1, 10));
		mirror.tag = "Reflective";
		mirror.transform.localRotation = Quaternion.Euler(0, 45, 0);
		Add<BoxCollider>(mirror, b => b.size = new Vector3(0.2f, 2, 3));
		// The mirror is a body whose top the socket (above the beam, where the mirror sends it onto the receiver) knows by
		// name, so that the player standing there does not count: the puzzle's achievement.
		Add<Rigidbody>(mirror);
		Add<ContactTrigger>(Solid<BoxCollider>("Top", new Vector3(0, 0.8f, 0), new Vector3(0.2f, 0.2f, 0.2f), true, mirror.transform).gameObject, t => t.triggerName = "Mirror");
		var socket = Solid<BoxCollider>("MirrorSocket", new Vector3(0, 1.8f, 10), new Vector3(0.5f, 0.5f, 0.5f), true, area).gameObject;
		Achieve(Add<ContactTrigger>(socket, t => { t.activatedBy = "Mirror"; t.interpolators.Add(Value("MirrorPlaced", socket.transform)); }).interpolators[0], SteamManager.Achievement.PST);
		var receiver = Node("BeamReceiver", area, new Vector3(10, 1, 10));
		Add<BoxCollider>(receiver, b => b.size = new Vector3(1, 2, 1));
		beamReceiver = Add<PowerNode>(receiver);
		beamPuzzle = Add<PowerBarSynthPuzzle>(Node("BeamPuzzle", area, new Vector3(20, 1, 20)), p => p.endPoints = new[] { beamReceiver });
		Pod("SuccessBeam", beamPuzzle.transform, Vector3.zero, 0);
		podA = Pod("PodA", area, new Vector3(20, 1, 30), 90);
		podB = Pod("PodB", area, new Vector3(30, 1, 30), 270);

		if (Built<Player>() == null) return;
		var drum = Node("DrumPuzzle");
		Add<PowerBarDrumPuzzle>(drum);
		PuzzleGround(drum.transform, new Vector3(130, -0.5f, 60), new Vector3(24, 1, 24));
		Node("BlockLocation", drum.transform, new Vector3(130, 0, 60));
		var blocks = Node("Blocks", drum.transform).transform;
		int i = 0;
		foreach (var group in new[] { "Wall", "Path", "Entrance" })
		{
			var block = Node("Block", Node(group, blocks).transform, new Vector3(125 + 5 * i++, 0, 60));
			Add<PowerBarDrumPuzzleBlockMovement>(block, b => b.blockHeight = 2);
			Add<Subtrigger>(PuzzleZone("Near", block.transform, new Vector3(0, 2, 0), 4), s => { s.enterMessage = "OnPlayerEnter"; s.exitMessage = "OnPlayerExit"; });
			if (group == "Wall") drumWall = block.transform;
		}
		Add<Subtrigger>(PuzzleZone("Entrance", drum.transform, new Vector3(130, 1.5f, 52), 2), s => { s.enterMessage = "BeginPuzzle"; s.exitMessage = ""; });
		for (i = 0; i < 4; i++)
			Add<Subtrigger>(PuzzleZone("Drum" + i, drum.transform, new Vector3(122 + 5 * i, 1.5f, 66), 2), s => { s.enterMessage = "ButtonFound"; s.exitMessage = ""; });
		// Each drum keeps that it was found; the maze is solved, and its achievement kept, once all four are.
		var solved = Value("DrumsFound", drum.transform);
		var all = Add<CombinedInterpolation>(solved.gameObject, c => { c.combinationType = CombinedInterpolation.CombinationType.Min; c.outputs.Add(solved); });
		for (i = 0; i < 4; i++)
		{
			var found = Value("Found", drum.transform.Find("Drum" + i), v => v.oneShot = true);
			Add<TriggerInterpolation>(found.transform.parent.gameObject, t => t.interpolators.Add(found));
			all.inputs.Add(found);
		}
		Achieve(solved, SteamManager.Achievement.EB1);
	}

	/// <summary>A power-bar pod: its beam (turned by turn degrees) connects it to the pod it points at.</summary>
	public static PowerNode Pod(string name, Transform parent, Vector3 position, float turn)
	{
		var g = Node(name, parent, position);
		g.transform.localRotation = Quaternion.Euler(0, turn, 0);
		Add<MeshFilter>(g);
		Add<Renderer>(g);
		var node = Add<PowerNode>(g);
		Add<PowerBarPodBeam>(g);
		Add<PowerBarPodBeamMesh>(g);
		var pod = Node("Pod", g.transform);
		pod.tag = "PowerBarPod";
		Add<BoxCollider>(pod, b => b.size = new Vector3(1, 2, 1));
		foreach (var far in new[] { false, true })
		{
			var end = Node(far ? "FarEnd" : "NearEnd", g.transform);
			Add<SphereCollider>(Node("Collider", end.transform));
			Add<PowerBarPodBeamEnd>(end, e => e.isFarEnd = far);
		}
		return node;
	}

	/// <summary>A grid of five tiles in a row: an emitter, a tile to turn, a passive tile, a gate and an end.</summary>
	public static void BuildBassGrid()
	{
		var grid = Node("BassGrid", null, new Vector3(100, 1.5f, -30));
		PuzzleGround(grid.transform, new Vector3(3, -2, -2), new Vector3(14, 1, 10));
		bassNotes = Add<SequencerState>(Node("BassNotes", grid.transform, new Vector3(0, 3, 0)), s => s.RowCount = 1);
		bassSamples = Add<SequencerState>(Node("BassSamples", grid.transform, new Vector3(0, 3, 0)), s => { s.RowCount = 1; s.StateCount = 6; });
		var passive = BassGeneratorNode.SoundType.Passive;
		bassTiles = new[] {
			BassTile("Emitter", grid.transform, 0, 1, 1, BassGeneratorNode.SoundType.Active, 0, true),
			BassTile("Turn", grid.transform, 1, 5, 0, passive, 1),
			BassTile("Passive", grid.transform, 2, 5, 1, passive),
			BassTile("Gate", grid.transform, 3, 5, 0, BassGeneratorNode.SoundType.Active),
			BassTile("End", grid.transform, 4, 4, 0, BassGeneratorNode.SoundType.Active) };
		bassTiles[3].isGate = true;
		bassTiles[3].gateSignal = 2;
		var beam = PuzzlePrefab("BassBeam");
		Add<BassGeneratorGrid>(grid, g => { g.gridColumns = 5; g.gridRows = 1; g.noteSequencerState = bassNotes; g.sampleSequencerState = bassSamples; g.beamPrefab = beam; });
		if (Built<SynthPuzzleNetwork>() == null || Built<Player>() == null) return;

		// What the grid writes is played: its notes by a synth (as the studio's pad is), its samples (1 to 5) by a sampler.
		var synth = Instrument(Node("BassSynth", grid.transform, new Vector3(3, 3, 0)));
		Add<SequencedModulation>(synth.gameObject, m => { m.buttonStateGrid = bassNotes; m.playOnStart = true; m.notes.Add(new SynthParams(36, SynthParams.WaveShape.Any, 0, 0)); });
		WatchSteps("bass notes", bassNotes, sent => sent.Any(x => x.Receiver == synth.GetInstrument().GetComponent().GetComponentName() + "-trigger") ? 'x' : '.');
		var sampler = Node("BassSampler", grid.transform, new Vector3(3, 3, 0));
		Add<SynthNode>(sampler);
		var samples = Add<SequencedSamples>(sampler, s => { s.buttonStateGrid = bassSamples; s.samples.AddRange(Enumerable.Range(1, 5).Select(i => MakeSample("samples/bass" + i + ".wav", 0.2f))); });
		WatchSteps("bass samples", bassSamples, SamplePlayed(samples.samples));
	}

	/// <summary>A tile in column x; outlets are bits (1 +x, 2 +z, 4 -x, 8 -z); a click turns it a quarter.</summary>
	public static BassGeneratorNode BassTile(string name, Transform grid, int x, int outlets, int modulation, BassGeneratorNode.SoundType sound, int turns = 0, bool emitter = false)
	{
		var g = Node(name, grid, new Vector3(1.5f * x, 0, 0));
		Add<BoxCollider>(g, b => b.size = new Vector3(1.4f, 1.4f, 1.4f));
		var rotation = Value("Rotation", g.transform, i => { i.wrap = true; i.Length = 4; i.initialValue = turns; });
		Add<ClickInterpolation>(g, c => { c.interpolators.Add(rotation); c.steps = 4; });
		return Add<BassGeneratorNode>(g, n => {
			n.outlets = Enumerable.Range(0, 4).Select(i => (outlets >> i & 1) != 0).ToArray();
			n.isEmitter = emitter; n.modulation = modulation; n.soundType = sound;
			n.rotationInterpolator = rotation; n.isActivatedInterpolator = Value("Lit", g.transform);
		});
	}

	/// <summary>Stations A and B joined by a short route over N1 and a long one over N2 and N3.</summary>
	public static void BuildGondolas()
	{
		var area = Node("Gondolas", null, new Vector3(0, 0, 100)).transform;
		PuzzleGround(area, new Vector3(25, -0.5f, 0), new Vector3(90, 1, 30));
		var cable = PuzzlePrefab("GondolaConnection");
		var connection = Add<GondolaConnection>(cable, c => { c.lowGraphic = Node("Low", cable.transform); c.highGraphic = Node("High", cable.transform); });
		Add<FractBeam>(Node("Beam", cable.transform));
		var b = GondolaStop("StationB", area, new Vector3(40, 1, 0), connection, true);
		var n3 = GondolaStop("N3", area, new Vector3(20, 6, 40), connection, false, b);
		var n1 = GondolaStop("N1", area, new Vector3(20, 6, 10), connection, false, b);
		var n2 = GondolaStop("N2", area, new Vector3(0, 6, 30), connection, false, n3);
		var a = GondolaStop("StationA", area, Vector3.up, connection, true, n1, n2);
		gondolaStops = new[] { a, n1, n2, n3, b };
		// Only the ride passes N1, high over the ground: a zone there keeps that the player rode, and the ride's achievement.
		Achieve(MakeTriggerZone(n1.transform.position, new Vector3(2, 2, 2), Value("Rode", n1.transform, i => i.oneShot = true)).interpolators[0], SteamManager.Achievement.ER1);
		GondolaBoard(a, "StationB");
		GondolaBoard(b, "StationA");
		Add<GondolaPathActivator>(Node("PathLights", area), p => { p.interpolator = b.stationActivationInterpolator; p.from = "StationA"; p.to = "StationB"; });

		var t1 = TravelNode("TravelA", area, new Vector3(-10, 1, 0));
		var t2 = TravelNode("TravelB", area, new Vector3(60, 1, 0));
		TravelButton(t1, t2, 2);
		TravelButton(t2, t1, -2);
		travel = new[] { t1, t2 };
		// Arriving fades the player in at the node travelled to: the fast travel's achievement.
		Achieve(t1.fadeOutInterpolator, SteamManager.Achievement.FTP);
		Achieve(t2.fadeOutInterpolator, SteamManager.Achievement.FTP);

		var player = Built<Player>();
		if (player != null) Add<PlayerGondolaMovement>(player.gameObject, m => m.characterController = player.characterController);
	}

	/// <summary>A gondola node; a station has a platform that activates it when the player steps on.</summary>
	public static GondolaNode GondolaStop(string name, Transform parent, Vector3 position, GondolaConnection connection, bool station, params GondolaNode[] outputs)
	{
		var g = Node(name, parent, position);
		var powered = Value("Powered", g.transform);
		var activated = station ? Value("Activated", g.transform, i => i.time = 0.5f) : null;
		if (station) Add<TriggerInterpolation>(PuzzleZone("Platform", g.transform, new Vector3(0, 0.5f, 0), 4), t => t.interpolators.Add(activated));
		return Add<GondolaNode>(g, n => {
			n.isStation = station; n.outputs.AddRange(outputs); n.connectionPrefab = connection;
			n.poweredInterpolators.Add(powered); n.stationActivationInterpolator = activated;
		});
	}

	static void GondolaBoard(GondolaNode station, string destination)
	{
		var zone = PuzzleZone("Board", station.transform, new Vector3(0, 0.5f, -5), 2);
		var board = Value("Boarding", zone.transform);
		Add<TriggerInterpolation>(zone, t => t.interpolators.Add(board));
		Add<GondolaStartMovement>(zone, m => { m.interpolator = board; m.thisStation = station; m.destinationName = destination; m.isDestinationActivatedInterpolators.Add(Value("Ready", zone.transform)); });
	}

	static FastTravelNode TravelNode(string name, Transform parent, Vector3 position)
	{
		var g = Node(name, parent, position);
		return Add<FastTravelNode>(g, n => {
			n.unlockInterpolator = Value("Unlocked", g.transform, i => i.initialValue = 1);
			n.activationInterpolator = Value("Activation", g.transform, i => i.time = 0.5f);
			n.fadeOutInterpolator = Value("FadeOut", g.transform);
		});
	}

	/// <summary>A button at eye height 2 ahead of the node, x beside it: a click takes the player to the other node.</summary>
	static void TravelButton(FastTravelNode from, FastTravelNode to, float x)
	{
		var pressed = Touch(Value("TravelButton", from.transform), new Vector3(x, 0.7f, 2), false, new Vector3(0.5f, 0.5f, 0.1f));
		Add<FastTravelNodeButton>(pressed.gameObject, f => { f.target = to; f.pressedInterpolator = pressed; f.thisNode = from; });
	}

	/// <summary>Day and night, lights and effects; with the player there, weather regions 0 (near x -100) and 1 (near x -60)
	/// and an environment spawner over the ground at z 30.</summary>
	public static void BuildWorld()
	{
		var world = Node("World", null, new Vector3(-100, 0, 0)).transform;
		Add<DayNightCycle>(world.gameObject, d => d.dayLength = 600);
		PuzzleGround(world, new Vector3(0, -0.5f, 0), new Vector3(100, 1, 140));
		Add<LightManager>(world.gameObject);
		var settings = Built<Settings>();
		if (settings != null && settings.transform.Find("DrawDistance") == null) Value("DrawDistance", settings.transform, i => i.initialValue = 0.5f);
		Add<TimeOfDayParticles>(Node("Fireflies", world), p => {
			p.dayParticles = Add<ParticleSystem>(Node("Day", p.transform), s => s.emissionRate = 10);
			p.nightParticles = Add<ParticleSystem>(Node("Night", p.transform), s => s.emissionRate = 20);
		});
		var lamp = PuzzlePrefab("LampPost");
		Add<Light>(Node("Light", lamp.transform, new Vector3(0, 4, 0)), l => l.range = 15);
		Add<PrefabProxy>(Node("LampProxy", world, new Vector3(8, 0, 4)), p => p.prefab = lamp);
		Add<BeamTracer>(Node("Tracer", world), t => { t.startPoint = Node("From", t.transform).transform; t.endPoint = Node("To", t.transform, new Vector3(20, 5, 13)).transform; });
		facingSign = Node("Sign", world, new Vector3(0, 2, -6)).transform;
		Add<Renderer>(facingSign.gameObject);
		Add<RendererFacePlayerWhenVisible>(facingSign.gameObject);
		if (!WorldReady()) return;

		// The main camera's image effect, fed by the scene's fade, the player's, the HUD and the settings.
		var eye = Inactive<Camera>(Built<Player>().transform).gameObject;
		screenEffect = Add<ScreenEffect>(eye, s => {
			s.crtShader = Shader.Find("CRT");
			s.loadingTexture = new Texture2D(1280, 720);
			s.antialiasingEffects.Add(Add<AntialiasingAsPostEffect>(eye));
		});

		var weather = Add<Weather>(Node("Weather", world), w => w.regionWeatherStates = new[] { Fog(0.6f, 0.5f, 0.8f, 800), Fog(3, 0.3f, 0.3f, 200) });
		regions = new Interpolator[2];
		for (int r = 0; r < 2; r++)
		{
			int region = r;
			regions[r] = Value("Region" + r, weather.transform, i => i.time = 0.1f);
			Add<RegionInterpolator>(regions[r].gameObject, i => { i.region = region; i.interpolators.Add(regions[region]); });
		}
		foreach (var at in new[] { 0, 40, -200 })
			Add<WeatherNode>(Node("WeatherNode", world, new Vector3(at, 0, 0)), n => n.region = at == 40 ? 1 : 0);

		var rock = PuzzlePrefab("Rock");
		Add<SphereCollider>(rock, c => c.radius = 0.3f).gameObject.layer = LayerMask.NameToLayer("Ignore Raycast");
		Add<SettleDoodad>(rock);
		var prop = Add<SpawnedObject>(rock);
		spawner = Add<EnvironmentSpawner>(Node("Spawner", world, new Vector3(0, 10, 30)), s => {
			s.transform.localRotation = Quaternion.Euler(90, 0, 0);
			s.numberToSpawn = 5; s.cameraRange = 15; s.raycastDistance = 20; s.randomSeed = 7; s.spawnPrefabs.Add(prop);
		});
		var debris = Node("Debris", world, new Vector3(0, 3, 30));
		Add<BoxCollider>(debris, c => c.size = new Vector3(0.3f, 0.3f, 0.3f));
		Add<Rigidbody>(debris);
		Add<Renderer>(debris);
		Add<Debris>(debris, d => d.timeToLive = 8);

		var sign = Node("Hologram", world, new Vector3(4, 2, -6));
		Add<Renderer>(Node("Face", sign.transform));
		Add<Hologram>(sign, h => h.hologramMaterial = new Material(Shader.Find("Hologram")));
		Add<HologramGroup>(Node("Holograms", world), h => { h.holograms.Add(sign.transform); h.clickableInterpolator = Value("Clickable", h.transform, i => i.initialValue = 1); });
		platform = Add<HoverMotion>(Node("Platform", world, new Vector3(-8, 3, 0))).transform;
		Add<BoxCollider>(platform.gameObject, b => b.size = new Vector3(4, 0.5f, 4));
		Add<CameraInRangeInterpolator>(Node("Beacon", world), c => { c.distance = 40; c.interpolators.Add(beaconOn = Value("BeaconOn", c.transform)); });
		timeOfDay = Value("TimeOfDay", world);
		Add<TimeOfDayInterpolator>(timeOfDay.gameObject, t => t.interpolators.Add(timeOfDay));
		nightLamp = Value("NightLamp", world);
		Add<CameraApproachAtTimeInterpolator>(Node("NightLampLogic", world), c => { c.interpolators.Add(nightLamp); c.time = 0.9f; c.fadeTime = 0.2f; });
		var glow = Node("GlowPlane", world, new Vector3(-4, 0.1f, 4));
		Add<Renderer>(glow);
		Add<GlowPlaneFade>(glow);
	}

	static Weather.WeatherState Fog(float hue, float saturation, float value, float distance)
	{
		System.Func<float, AnimationCurve> flat = v => new AnimationCurve(new Keyframe(0, v), new Keyframe(1, v));
		return new Weather.WeatherState { fogHue = flat(hue), fogSaturation = flat(saturation), fogValue = flat(value), fogDistance = flat(distance) };
	}

	/// <summary>Each gondola cable's graphics: L while its low one shows, H its high one (e.g. "-- LH -- LH --").</summary>
	public static string Cables()
	{
		return string.Join(" ", Object.FindObjectsOfType(typeof(GondolaConnection)).Cast<GondolaConnection>().Select(c => (c.lowGraphic.activeSelf ? "L" : "-") + (c.highGraphic.activeSelf ? "H" : "-")));
	}

	/// <summary>The material that the ScreenEffect draws the screen with, made at its first render (null before).</summary>
	public static Material ScreenMaterial()
	{
		return (Material)typeof(ScreenEffect).GetField("crtMaterial", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(screenEffect);
	}

	static string BassRow(SequencerState s)
	{
		return string.Concat(Enumerable.Range(0, s.StepCount).Select(c => s.GetState(c, 0)));
	}

	static partial void PuzzlesStatus(List<string> parts)
	{
		System.Func<bool, int> b = x => x ? 1 : 0;
		var f = CultureInfo.InvariantCulture;
		if (podB != null)
			parts.Add(string.Format(f, "power: receiver {0}, solved {1}, pods {2} {3}", b(beamReceiver.IsPowered()), b(beamPuzzle.IsSolved()), b(podA.IsPowered()), b(podB.IsPowered())));
		if (drumWall != null)
			parts.Add(string.Format(f, "drum wall {0:0.0}", drumWall.position.y));
		if (bassNotes != null)
			parts.Add("bass: notes " + BassRow(bassNotes) + " samples " + BassRow(bassSamples) + ", sent " + StepsSent("bass notes") + " " + StepsSent("bass samples"));
		if (gondolaStops != null && gondolaStops[0] != null)
			parts.Add("gondola: active " + b(gondolaStops[0].IsActivated) + b(gondolaStops[4].IsActivated) + " lit " + string.Concat(gondolaStops.Select(n => n.poweredInterpolators[0].TargetValue))
				+ " cables " + Cables());
		if (travel != null && travel[0] != null)
			parts.Add(string.Format(f, "fast travel: from A {0:0.00}, from B {1:0.00}", travel[0].activationInterpolator.Value, travel[1].activationInterpolator.Value));
		if (regions != null && regions[0] != null)
			parts.Add(string.Format(f, "weather {0:0.00}/{1:0.00} clip {2:0}, spawned {3}, day {4:0.00}, lamp {5:0.00}",
				regions[0].Value, regions[1].Value, Weather.ClipDistance, spawner.GetComponentsInChildren<SpawnedObject>().Length, DayNightCycle.CurrentTime, nightLamp.Value));
		if (facingSign != null)
			parts.Add(string.Format(f, "sign faces {0:0}", facingSign.eulerAngles.y));
		if (screenEffect != null)
			parts.Add(string.Format(f, "screen noise {0}, antialiasing {1}", ScreenMaterial() != null ? ScreenMaterial().GetFloat("noiseAmount").ToString("0.00", f) : "-", screenEffect.antialiasingEffects[0].enabled ? "on" : "off"));
		if (beaconOn != null)
			parts.Add(string.Format(f, "beacon {0:0.00}, time of day {1:0.000}, platform ({2:0.0}, {3:0.0}, {4:0.0})", beaconOn.Value, timeOfDay.Value, platform.position.x, platform.position.y, platform.position.z));
	}
}
