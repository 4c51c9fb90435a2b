// Jobs 9, 10, 18 and 19: the power bars, the bass grid, the gondolas and fast travel, and the weather and spawner of the
// world, built by the example's makers and played as the host would (objects moved, the Cursor's click message sent to a
// tile or a button).
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

namespace GameTests;
using Assert = Xunit.Assert;

/// <summary>
/// Each test builds a scene with the shared Scene makers, activates it and then advances it with
/// Run, which takes seconds, or Frames, which takes a frame count. Results are read from
/// interpolator targets, tile signals and object positions. The player is moved by assigning its
/// position directly, so every move is a jump made between checks.
/// </summary>
public class PuzzleTests : World
{
	// The least of the player, SceneManager and HUD the puzzles use.
	static Transform MinimalPlayer(Vector3 at)
	{
		Scene.BuildLogic();
		Scene.Add<SceneManager>(Scene.Node("SceneManager"), s => s.fadeInterpolator = Scene.Value("Fade", s.transform));
		// The HUD is added disabled, and so is the player's FractCharacterController below, so
		// only the tests' own position assignments move the body.
		Scene.Add<Hud>(Scene.Node("Hud"), h => { h.enabled = false; h.hudActiveInterpolator = Scene.Value("HudActive", h.transform); h.hudCamera = Scene.Add<Camera>(Scene.Node("HudCamera", h.transform)); });
		var body = Scene.Node("Player", null, at);
		Scene.Add<CharacterController>(body);
		var camera = Scene.Node("Camera", body.transform, Vector3.up);
		// Tagged MainCamera so Unity's Camera.main finds this camera, which rides one unit above
		// the body.
		camera.tag = "MainCamera";
		Scene.Add<Camera>(camera);
		Scene.Add<Player>(body, p => { p.deathInterpolator = Scene.Value("Death", body.transform); p.characterController = Scene.Add<FractCharacterController>(body, c => c.enabled = false); });
		return body.transform;
	}

	/// <summary>
	/// Checks that the puzzle is unsolved while the beam runs free, then puts the mirror across
	/// that beam and runs half a second. Callers assert on what the solved beam powers.
	/// </summary>
	static void SolvePowerBars()
	{
		Scene.BuildPowerBars();
		Scene.Activate();
		Run(0.5f);
		Assert.False(Scene.beamPuzzle.IsSolved());
		// Hitting nothing yet, the beam's one segment runs 100 ahead of the source.
		var missing = GameObject.Find("BeamSource").transform.GetComponentsInChildren<PowerBarSynthBeam>().Single();
		Assert.Equal(0f, (missing.transform.position - new Vector3(100, 1, 50)).magnitude, 3);
		// The free segment ended at x 100, z 50, so a mirror at x 100, z 10 stands on its line and
		// catches it.
		GameObject.Find("Mirror").transform.position = new Vector3(100, 1, 10);
		Run(0.5f);
	}

	[Fact]
	public void TheMirroredBeamSolvesThePuzzleWhoseBeamPowersThePods()
	{
		SolvePowerBars();
		Assert.True(Scene.beamReceiver.IsPowered());
		Assert.True(Scene.beamPuzzle.IsSolved());
		Assert.True(Scene.podA.IsPowered() && Scene.podB.IsPowered());
		Assert.True(Scene.podB.renderer.enabled);
		Assert.True(Scene.podB.GetComponent<PowerBarPodBeam>().IsConnected());
	}

	[Fact]
	public void CuttingTheBeamTakesThePowerEvenFromPodsThatPowerEachOther()
	{
		SolvePowerBars();
		// A bare box collider is enough to block the beam. It sits at x 100, z 5, on the beam's
		// line and short of the mirror at z 10.
		var hand = new GameObject("Hand");
		hand.AddComponent<BoxCollider>();
		hand.transform.position = new Vector3(100, 1, 5);
		Run(0.1f);
		Assert.False(Scene.beamReceiver.IsPowered());
		Assert.False(Scene.beamPuzzle.IsSolved());
		// Both pods go dark even though each can power the other, so their power must come back to
		// the receiver rather than be held up between the two.
		Assert.False(Scene.podA.IsPowered() || Scene.podB.IsPowered());
		Assert.False(Scene.podA.renderer.enabled);
	}

	[Fact]
	public void TheDrumMazesBlocksStayWhereTheMazeStandsAndItsWallsGoDownOnceAllFourDrumsAreFound()
	{
		var player = MinimalPlayer(new Vector3(130, 1, 40));
		Scene.BuildPowerBars();
		Scene.drumWall.parent.parent.parent.position = new Vector3(0, 0, 10); // the whole maze (DrumPuzzle) 10 further along z
		Scene.Activate();
		Run(1);
		// After the 10-unit shift the wall rests at y 0, z 70. The y of -2 asserted at the end is
		// the lowered wall.
		Assert.Equal(0f, (Scene.drumWall.position - new Vector3(125, 0, 70)).magnitude, 3);
		// The player first goes to z 62, then visits four spots 5 apart along x (122, 127, 132,
		// 137) at z 76, half a second each. The extra second afterwards lets the wall sink.
		player.position = new Vector3(130, 1, 62);
		Run(0.5f);
		for (int i = 0; i < 4; i++)
		{
			player.position = new Vector3(122 + 5 * i, 1, 76);
			Run(0.5f);
		}
		Run(1);
		Assert.Equal(0f, (Scene.drumWall.position - new Vector3(125, -2, 70)).magnitude, 3);
	}

	/// <summary>
	/// Joins row 0's state for each step into a string of one character per step, so "10000" means
	/// step 0 alone is set. A state above 1, such as the 4 in "01140", shows as its digit.
	/// </summary>
	static string Row(SequencerState s) { return string.Concat(Enumerable.Range(0, s.StepCount).Select(c => s.GetState(c, 0))); }

	/// <summary>
	/// Asserts the notes row after two frames and before any click, so a tile that emits on its own
	/// shows as having written it already. It then sends the Cursor's message to tile 1 and runs
	/// half a second.
	/// </summary>
	static void TurnTile(string notesBefore = "10000")
	{
		Scene.Activate();
		Frames(2);
		Assert.Equal(notesBefore, Row(Scene.bassNotes));
		Scene.bassTiles[1].SendMessage("OnCrosshairDown", SendMessageOptions.DontRequireReceiver);
		Run(0.5f);
	}

	[Fact]
	public void ATurnedTileCarriesTheSignalOnAndTheGridWritesTheSequencers()
	{
		Scene.BuildBassGrid();
		TurnTile();
		Assert.Equal("10011", Row(Scene.bassNotes));
		Assert.Equal("01100", Row(Scene.bassSamples));
		// Turning tile 1 carries signal 1 through tiles 0 and 1 and signal 2 through tiles 2 to 4,
		// and every tile's activation target becomes 1.
		Assert.Equal(new[] { 1, 1, 2, 2, 2 }, Scene.bassTiles.Select(t => t.Signal));
		Assert.All(Scene.bassTiles, t => Assert.Equal(1f, t.isActivatedInterpolator.TargetValue));
	}

	[Fact]
	public void AGateRefusesAnotherSignalAndSendsNothingOn()
	{
		Scene.BuildBassGrid();
		// Tile 3 gates for signal 3, which the path doesn't carry, so tile 4 behind it stays at
		// signal 0 and unlit.
		Scene.bassTiles[3].gateSignal = 3;
		TurnTile();
		Assert.Equal("01140", Row(Scene.bassSamples));
		Assert.Equal(0, Scene.bassTiles[4].Signal);
		Assert.Equal(0f, Scene.bassTiles[4].isActivatedInterpolator.TargetValue);
	}

	[Fact]
	public void AnEndThatEmitsTooKeepsItsOwnSignalWhenThePathReachesItBeforeItsTurn()
	{
		Scene.BuildBassGrid();
		// Here tile 4 emits as well, so the notes row is already "10011" before the turn, and tile
		// 4's signal stays 0 after it.
		Scene.bassTiles[4].isEmitter = true;
		TurnTile("10011");
		Assert.Equal(new[] { 1, 1, 2, 2, 0 }, Scene.bassTiles.Select(t => t.Signal));
	}

	/// <summary>
	/// The first powered interpolator of each stop, 1 while that stop is lit on the route and 0
	/// otherwise.
	/// </summary>
	static IEnumerable<float> Lit() { return Scene.gondolaStops.Select(n => n.poweredInterpolators[0].TargetValue); }

	[Fact]
	public void TheGondolaRidesFromStationToStationAlongTheShortestCable()
	{
		var player = MinimalPlayer(new Vector3(0, 1, 80));
		Scene.BuildGondolas();
		Scene.Activate();
		Frames(2);
		// Stepping onto B at x 40 and then onto A at x 0 activates both. Afterwards only stops 0,
		// 1 and 4 are lit: A, N1 and B.
		player.position = new Vector3(40, 1, 100);
		Run(2);
		player.position = new Vector3(0, 1, 100);
		Run(2);
		Assert.Equal(new[] { 1f, 1f, 0f, 0f, 1f }, Lit());
		Assert.Equal("-- LH -- LH --", Scene.Cables()); // the route's cables (N1-B, A-N1) alone, as each clone's Awake left the rest
		player.position = new Vector3(40, 1, 100); // back on B, whose activation lights the route Low once more
		Run(2);
		Assert.Equal(new[] { 1f, 1f, 0f, 0f, 1f }, Lit());
		// Standing at z 95 by A starts the ride. Every frame is sampled so the pass within 0.1 of
		// N1 is caught, and after 300 frames the player must rest on B.
		player.position = new Vector3(0, 1, 95);
		bool overN1 = false;
		for (int i = 0; i < 300; i++)
		{
			Frames(1);
			overN1 |= (player.position - Scene.gondolaStops[1].transform.position).magnitude < 0.1f;
		}
		Assert.True(overN1);
		Assert.Equal(0f, (player.position - Scene.gondolaStops[4].transform.position).magnitude, 3);
	}

	[Fact]
	public void StationsWithNoCableBetweenThemHaveNoRouteAndLightNothing()
	{
		var player = MinimalPlayer(new Vector3(0, 1, 80));
		Scene.BuildGondolas();
		// A stop 40 units the other way from A, with no cable to any other stop.
		var lone = Scene.GondolaStop("Lone", null, new Vector3(-40, 1, 100), null, true);
		Scene.Activate();
		Frames(2);
		player.position = lone.transform.position;
		Run(2);
		player.position = new Vector3(0, 1, 100);
		Run(2);
		Assert.True(lone.IsActivated && Scene.gondolaStops[0].IsActivated);
		// Both stations are active, but GetPath finds no chain of cables between them, so it
		// returns an empty path and no stop lights.
		Assert.Empty(GondolaNode.GetPath(Scene.gondolaStops[0], lone));
		Assert.All(Lit(), v => Assert.Equal(0f, v));
	}

	[Fact]
	public void AClickOnATravelButtonTakesThePlayerToTheOtherNodeOnce()
	{
		var player = MinimalPlayer(new Vector3(-8, 1, 100));
		Scene.BuildGondolas();
		Scene.Activate();
		Frames(2);
		// The click goes to the TravelButton child of the first travel node. Three seconds carry
		// the player from x -8 to x 62.
		Scene.travel[0].transform.Find("TravelButton").SendMessage("OnCrosshairDown", SendMessageOptions.DontRequireReceiver);
		Run(3);
		Assert.Equal(0f, (player.position - new Vector3(62, 1, 100)).magnitude, 2);
		// Standing near the arrival node's button does not send the player back: three seconds
		// later the position is exactly where it was put.
		player.position = new Vector3(58, 1, 100); // walking about on arrival, up to the other node's button
		Run(3);
		Assert.Equal(new Vector3(58, 1, 100), player.position);
	}

	/// <summary>
	/// Counts the SpawnedObject components under the spawner, which are the objects it has filled
	/// in.
	/// </summary>
	static int Spawned() { return Scene.spawner.GetComponentsInChildren<SpawnedObject>().Length; }

	[Fact]
	public void WeatherBlendsBetweenNodesAndTheSpawnerFillsAndEmptiesAsThePlayerComesAndGoes()
	{
		var player = MinimalPlayer(new Vector3(-100, 1, 0));
		Scene.BuildWorld();
		Scene.Activate();
		// At x -100 the first region holds the whole weight, giving a clip distance of 800 and the
		// fog colour asserted below.
		Run(1);
		Assert.Equal(1f, Scene.regions[0].Value, 2);
		Assert.Equal(800f, Weather.ClipDistance, 0);
		Assert.Equal(new[] { 0.8f, 0.63f, 0.4f }, new[] { Weather.FogColor.r, Weather.FogColor.g, Weather.FogColor.b }.Select(c => (float)System.Math.Round(c, 2))); // hue 0.6 (radians) is orange
		Assert.Equal(new Vector3(-92, 0, 4), GameObject.Find("LampPost(Clone)").transform.position); // where its proxy stood
		// At x -80 the weight splits half and half between the first two regions, and the clip
		// distance comes to 400. Nothing is spawned there.
		player.position = new Vector3(-80, 1, 0);
		Run(1);
		Assert.Equal(0.5f, Scene.regions[0].Value, 2);
		Assert.Equal(0.5f, Scene.regions[1].Value, 2);
		Assert.Equal(400f, Weather.ClipDistance, 0);
		Assert.Equal(0, Spawned());
		// Moving to z 30 fills the spawner with five objects, and moving to z -60 and waiting two
		// seconds empties it again.
		player.position = new Vector3(-100, 1, 30);
		Run(1);
		Assert.Equal(5, Spawned());
		player.position = new Vector3(-100, 1, -60);
		Run(2);
		Assert.Equal(0, Spawned());
		// The node at x -100 left alone has all the weight.
		foreach (var node in Object.FindObjectsOfType(typeof(WeatherNode)).Cast<WeatherNode>().Where(n => n.transform.position.x != -100))
			Object.Destroy(node.gameObject);
		Run(1);
		Assert.Equal(1f, Scene.regions[0].Value, 2);
		Assert.Equal(800f, Weather.ClipDistance, 0);

		// Once the antialiasing setting is moved to 0, the first AntialiasingAsPostEffect found is
		// disabled after a second.
		Settings.Get("Antialiasing").MoveTo(0);
		Run(1);
		Assert.False(((AntialiasingAsPostEffect)Object.FindObjectsOfType(typeof(AntialiasingAsPostEffect))[0]).enabled);
	}

	[Fact]
	public void TheSignTurnsToThePlayerOnlyWhileSeenAndTheScreensNoiseFollowsTheFadeIn()
	{
		var player = MinimalPlayer(new Vector3(-100, 1, -16));
		Scene.BuildWorld();
		Scene.Activate();
		Frames(2);
		// At the start the sign faces yaw 180, and the screen's noise is still near full, between
		// 0.9 and 1, because the fade-in has just begun.
		Assert.Equal(180f, Scene.facingSign.eulerAngles.y, 1);
		Assert.InRange(Scene.ScreenMaterial().GetFloat("noiseAmount"), 0.9f, 1f);
		player.position = new Vector3(-97, 1, -14);
		Run(2);
		// After two seconds near the sign, it has turned to yaw 159.4 and the noise has dropped to
		// 0.
		Assert.Equal(159.4f, Scene.facingSign.eulerAngles.y, 1);
		Assert.Equal(0f, Scene.ScreenMaterial().GetFloat("noiseAmount"), 2);
		player.position = new Vector3(-103, 1, 4); // the sign behind the camera
		// One frame later the yaw is unchanged, so the sign turns only while the player can see
		// it.
		Frames(1);
		Assert.Equal(159.4f, Scene.facingSign.eulerAngles.y, 1);
	}

	[Fact]
	public void ATimeOfDayEventIsFullAtItsTimeFadesAcrossItAndAcrossMidnightAndIsOffAwayFromIt()
	{
		Scene.BuildLogic();
		Scene.BuildWorld();
		Scene.Activate();
		Frames(1);
		// The lamps' event times are set relative to the cycle's time after one frame.
		float now = DayNightCycle.CurrentTime;
		var lamps = new[] { 0f, 0.05f, 0.98f, 0.5f }.Select(offset => {
			var lamp = Scene.Value("Lamp", null, i => i.time = 0);
			// Each lamp's event falls at now plus its offset, with a fade time of 0.1. The
			// asserted values fit 1 minus distance over fade time. An offset of 0 gives 1, and
			// 0.05 gives 1 - 0.05/0.1 = 0.5. An offset of 0.98 counts as 0.02 the other way round
			// midnight and gives 0.8. An offset of 0.5 lies beyond the fade and gives 0.
			Scene.Add<TimeOfDayEventInterpolator>(lamp.gameObject, e => { e.interpolators.Add(lamp); e.time = now + offset; e.fadeTime = 0.1f; });
			return lamp;
		}).ToArray();
		// Activated again so the components just added start.
		Scene.Activate();
		Frames(3);
		Assert.Equal(new[] { 1f, 0.5f, 0.8f, 0f }, lamps.Select(l => (float)System.Math.Round(l.Value, 2)));
	}
}
