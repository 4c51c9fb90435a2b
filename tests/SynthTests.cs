// Job 8, the synth beam puzzles: the scene's source, splitter, two receiving nodes and obstacle, joined by a network.
namespace GameTests;

using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;
using Assert = Xunit.Assert;

public class SynthTests : World
{
	/// <summary>
	/// Resets PdEngine so each test sees only the messages that its own scene sends. It also sets
	/// DebugMode's private static field `on` to false, so debug state left by an earlier test
	/// cannot leak into this one.
	/// </summary>
	public SynthTests()
	{
		PdEngine.Reset();
		typeof(DebugMode).GetField("on", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
	}

	/// <summary>
	/// Builds a new array on each call, always in the order source, splitter, node A, node B. Every
	/// expected amplitude array in these tests follows that order.
	/// </summary>
	static SynthNode[] Nodes { get { return new[] { Scene.synthSource, Scene.synthSplitter, Scene.synthNodeA, Scene.synthNodeB }; } }

	// The Audio part's objects, the synth part and its network.
	static SynthPuzzleNetwork Build(System.Action before = null)
	{
		Scene.BuildLogic();
		var audio = Scene.Node("Audio");
		Scene.Add<SceneManager>(audio, m => m.fadeInterpolator = Scene.Value("Fade", audio.transform));
		Scene.Add<GamePdSlotManager>(audio);
		Scene.Add<SampleManager>(audio);
		Scene.MakeSynth();
		if (before != null) before();
		var network = Scene.Add<SynthPuzzleNetwork>(Scene.Node("Network"), n => n.connectionPrefab = Scene.synthBeam);
		Scene.Activate();
		// Runs one frame so that the network's start and connection work has happened before any
		// test asserts.
		Frames(1);
		return network;
	}

	static float Out(SynthNode n) { return n.GetOutputSignal().amplitude; }

	static List<string> Graph(SynthPuzzleNetwork network, string selector)
	{
		// Returns the arguments of every message with this selector sent to the network's "-graph"
		// receiver, each joined with spaces, in the order they were sent. That is why `Last()`
		// gives the latest state.
		return PdEngine.Sent(network.GetComponentName() + "-graph").Where(m => m.Selector == selector).Select(m => string.Join(" ", m.Args)).ToList();
	}

	[Fact]
	public void TheSourcesBeamReachesTheNodesAndAnObstacleBlocksOne()
	{
		var network = Build();
		Assert.Equal(new[] { 1f, 1f, 1f, 1f }, Nodes.Select(Out));
		// The blocked-state messages for the splitter-to-B connection begin with this text and end
		// in " 1" when blocked or " 0" when clear.
		string splitToB = Scene.synthSplitter.GetIndex() + " " + Scene.synthNodeB.GetIndex();

		// This position cuts only the splitter's beam to node B. After half a second B reads 0,
		// and the white effect and the beam's scale change with it.
		Scene.synthObstacle.transform.position = new Vector3(13.5f, 1, 8.5f);
		Run(0.5f);
		Assert.Equal(new[] { 1f, 1f, 1f, 0f }, Nodes.Select(Out));
		Assert.Equal(splitToB + " 1", Graph(network, "set-connection-blocked").Last());
		Assert.Equal(0.07f, EffectsManager.Get().WhiteInterpolator.TargetValue, 4);
		var beam = Scene.synthSplitter.GetComponentsInChildren<SynthConnection>().Single(c => c.GetDestination() == Scene.synthNodeB).GetComponentInChildren<FractBeam>();
		Assert.Equal(1.62f, beam.transform.localScale.z, 2);

		// Moving the obstacle to z 4 clears the path. B's signal, the blocked flag and the white
		// target all return to their unblocked values.
		Scene.synthObstacle.transform.position = new Vector3(13.5f, 1, 4);
		Run(0.5f);
		Assert.Equal(1f, Out(Scene.synthNodeB));
		Assert.Equal(splitToB + " 0", Graph(network, "set-connection-blocked").Last());
		Assert.Equal(0f, EffectsManager.Get().WhiteInterpolator.TargetValue);
	}

	[Fact]
	public void NodeAsTriggerTurnsNodeBOffWhenItsBeamIsBlockedAndOnWhenItReachesItAgain()
	{
		Build();
		// This position blocks node A's beam. A acts as a trigger, so B is switched inactive as
		// well as receiving nothing.
		Scene.synthObstacle.transform.position = new Vector3(13.5f, 1, 11.5f);
		Run(0.5f);
		Assert.Equal(new[] { 1f, 1f, 0f, 0f }, Nodes.Select(Out));
		Assert.False(Scene.synthNodeB.IsActive());

		Scene.synthObstacle.transform.position = new Vector3(13.5f, 1, 4);
		Run(0.5f);
		Assert.True(Scene.synthNodeB.IsActive());
		Assert.Equal(1f, Out(Scene.synthNodeB));
	}

	[Fact]
	public void ATriggerNodeWithNoBeamLeavesItsTargetAsItWas()
	{
		// With the source kept off from the start and the splitter deactivated, no node gets a
		// signal, yet B stays active.
		Build(() => Scene.synthSource.GetComponent<SynthSource>().activate = false);
		Scene.synthSplitter.SetActive(false);
		Assert.Equal(new[] { 0f, 0f, 0f, 0f }, Nodes.Select(Out));
		Assert.True(Scene.synthNodeB.IsActive());
	}

	class Probe : MonoBehaviour
	{
		public List<string> heard;
		void OnNetworkStart() { heard.Add("start"); }
		/// <summary>
		/// Records whether this node already has one child connection per output at the moment it
		/// hears OnNetworkConnected.
		/// </summary>
		void OnNetworkConnected() { heard.Add("connected " + (GetComponentsInChildren<SynthConnection>().Length == GetComponent<SynthNode>().outputs.Count)); }
	}

	[Fact]
	public void NodesAreNumberedAndAllHearStartBeforeConnectedWithTheirConnectionsMade()
	{
		var heard = new List<string>();
		var network = Build(() => { foreach (var n in Nodes) Scene.Add<Probe>(n.gameObject, p => p.heard = heard); });
		Assert.Equal(new[] { 0, 1, 2, 3 }, Nodes.Select(n => n.GetIndex()).OrderBy(i => i));
		// All four nodes hear start before any of them hears connected, and each already has its
		// connections made.
		Assert.Equal(Enumerable.Repeat("start", 4).Concat(Enumerable.Repeat("connected True", 4)), heard);
		var instrument = Scene.synthSource.GetInstrument().GetComponent().GetComponentName();
		Assert.Equal(Scene.synthSource.GetIndex().ToString(), PdEngine.Sent(instrument + "-set-node").Single().Args[0].ToString());
		Assert.Contains(Scene.synthSource.GetIndex() + " " + Scene.synthSplitter.GetIndex() + " 1", Graph(network, "set-connection-active"));
	}

	[Fact]
	public void SynthMuterMutesTheSourceFromItsCreationAndUnmutes()
	{
		// Set inside `before` so the muter acts from creation: the gain is 0 first, then 1 after
		// moving the muter to 0.
		Build(() => Scene.synthMute.initialValue = 1);
		var gain = Scene.synthSource.GetInstrument().GetComponent().GetComponentName() + "-set-gain";
		Assert.Equal(0f, PdEngine.Sent(gain).Last().Args[0]);
		Scene.synthMute.MoveTo(0);
		Assert.Equal(1f, PdEngine.Sent(gain).Last().Args[0]);
	}

	[Fact]
	public void AnInactiveNodePassesNothingOnAndItsBeamsFade()
	{
		var network = Build();
		Scene.synthSplitter.SetActive(false);
		Run(0.5f);
		Assert.Equal(new[] { 1f, 0f, 0f, 0f }, Nodes.Select(Out));
		Assert.Contains(Scene.synthNodeA.GetIndex() + " 0 0 0 0", Graph(network, "set-node-signal"));
		// The splitter's renderers are all disabled while the source's stay enabled.
		Assert.All(Scene.synthSplitter.GetComponentsInChildren<Renderer>(), r => Assert.False(r.enabled));
		Assert.All(Scene.synthSource.GetComponentsInChildren<Renderer>(), r => Assert.True(r.enabled));

		Scene.synthSplitter.SetActive(true);
		// Reactivating the splitter restores every signal at once, with no run time needed.
		Assert.Equal(new[] { 1f, 1f, 1f, 1f }, Nodes.Select(Out));
	}

	static void DebugKeys()
	{
		// Holds period, 1 and backspace together for one frame. Each call toggles debug mode.
		foreach (var k in new[] { KeyCode.Period, KeyCode.Alpha1, KeyCode.Backspace }) Input.SetKey(k, true);
		Frames(1);
		foreach (var k in new[] { KeyCode.Period, KeyCode.Alpha1, KeyCode.Backspace }) Input.SetKey(k, false);
	}

	[Fact]
	public void DebugModeLabelsEachNodeInFrontOfTheCameraWithItsIndexAndSignal()
	{
		Build();
		var camera = Scene.Node("Camera", null, new Vector3(12, 1, 8));
		camera.tag = "MainCamera";
		Scene.Add<Camera>(camera);
		var debug = Scene.Node("Debug");
		Scene.Add<DebugMode>(debug, d => d.onDebugMode = Scene.Value("OnDebug", debug.transform));
		Scene.Activate();
		DebugKeys();
		Input.SetMousePosition(new Vector3(10, Screen.height - 50, 0)); // the "show synth nodes" toggle
		Input.SetMouseButton(0, true);
		Frames(1);
		Input.SetMouseButton(0, false);
		Frames(1);
		// Only node labels are 128 high. Node B gets no label, and the splitter's label sits at
		// screen centre, 256 by 128.
		var labels = GUI.Labels.Where(l => l.position.height == 128).ToList(); // the nodes' labels, not the overlay's lines
		DebugKeys();

		string splitter = Scene.synthSplitter.GetIndex() + "(0, Any, 1, 0)";
		Assert.Equal(new[] { Scene.synthSource, Scene.synthSplitter, Scene.synthNodeA }.Select(n => n.GetIndex() + "(0, Any, 1, 0)").OrderBy(s => s),
			labels.Select(l => l.text).Distinct().OrderBy(s => s));
		Assert.Equal(new Rect(Screen.width / 2f, Screen.height / 2f, 256, 128), labels.Last(l => l.text == splitter).position);
	}
}
