// The synth beam puzzle: a source's beam goes to a splitter and on to two receiving nodes (A's trigger turns B on when
// a beam reaches A, and off when A's beam is blocked), and an obstacle on the "Synth Obstacle" layer that blocks a beam
// and flashes white while hit: `move SynthObstacle 13.5 1 8.5` puts it on the splitter's beam to B, `move SynthObstacle
// 13.5 1 11.5` on the one to A. The scene's SynthPuzzleNetwork copies synthBeam for each node output. The
// source's muter has a switch at the floor's edge (4.7, 1.7, 13), clicked with the crosshair from `move Player 4.7 1 11`.
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;

public static partial class Scene
{
	public static SynthNode synthSource, synthSplitter, synthNodeA, synthNodeB;
	public static SynthConnection synthBeam;
	public static GameObject synthObstacle;
	public static Interpolator synthMute;

	static partial void BuildSynth()
	{
		MakeSynth();
		network.connectionPrefab = synthBeam;
	}

	/// <summary>The nodes, the obstacle, the source's muter (synthMute) and the beam prefab (kept inactive; the network
	/// switches its copies on). Needs Settings, EffectsManager and the Audio part's objects; the network must come after
	/// the muter, whose Start has to hear the source's instrument being made.</summary>
	public static void MakeSynth()
	{
		var prefab = new GameObject("SynthBeam");
		prefab.SetActive(false);
		synthBeam = Add<SynthConnection>(prefab);
		Add<SynthConnectionGraphics>(prefab);
		var beam = Node("Beam", prefab.transform);
		Add<Renderer>(beam);
		var caps = new List<Transform>();
		foreach (var z in new[] { 1f, -1f })
		{
			var cap = Node("Cap", beam.transform, new Vector3(0, 0, (1 + z) / 2));
			cap.transform.localScale = new Vector3(1, 1, z);
			Add<Renderer>(cap);
			caps.Add(cap.transform);
		}
		Add<FractBeam>(beam, b => b.caps = caps);

		var synth = Node("Synth").transform;
		synthSource = SynthNodeAt("SynthSource", synth, new Vector3(8, 1, 10));
		var instrument = Add<SynthInstrument>(synthSource.gameObject);
		Add<SynthSource>(synthSource.gameObject, s => { s.instrument = instrument; s.beamMaterial = new Material(Shader.Find("SynthBeam")); });
		synthSplitter = SynthNodeAt("SynthSplitter", synth, new Vector3(12, 1, 10));
		Add<SynthSplitter>(synthSplitter.gameObject);
		synthNodeA = SynthNodeAt("SynthNodeA", synth, new Vector3(15, 1, 13));
		Add<SynthSplitter>(synthNodeA.gameObject);
		synthNodeB = SynthNodeAt("SynthNodeB", synth, new Vector3(15, 1, 7));
		Add<SynthTrigger>(synthNodeA.gameObject, t => { t.targetNodes.Add(synthNodeB); t.onStart = t.onActivate = SynthTrigger.ActionType.ActivateTargets; t.onDeactivate = SynthTrigger.ActionType.DeactivateTargets; });
		synthSource.outputs.Add(synthSplitter);
		synthSplitter.outputs.AddRange(new[] { synthNodeA, synthNodeB });
		// The muter's own switch, clicked with the crosshair from the floor's edge nearest the source (from x 4.7, z 11).
		synthMute = Touch(Value("SynthMute", synth), new Vector3(4.7f, 1.7f, 13), false, new Vector3(0.5f, 0.5f, 0.1f));
		Add<SynthMuter>(synthMute.gameObject, m => { m.interpolator = synthMute; m.targetNodes = new List<SynthNode> { synthSource }; });

		synthObstacle = Node("SynthObstacle", null, new Vector3(13.5f, 1, 4));
		synthObstacle.layer = LayerMask.NameToLayer("Synth Obstacle");
		Add<SphereCollider>(synthObstacle);
		Add<FlareOnSynthHit>(synthObstacle);
	}

	static SynthNode SynthNodeAt(string name, Transform parent, Vector3 position)
	{
		return Add<SynthNode>(Node(name, parent, position));
	}

	static partial void SynthStatus(List<string> parts)
	{
		if (synthSource == null || synthSource.GetNetwork() == null) return;
		var nodes = new[] { synthSource, synthSplitter, synthNodeA, synthNodeB };
		var beams = nodes.SelectMany(n => n.GetComponentsInChildren<SynthConnection>()).Select(c => c.GetSource().name.Substring(5) + ">" + c.GetDestination().name.Substring(5) + " "
			+ (!c.GetActive() ? "off" : c.GetHitPoint() == c.GetDestination().transform.position ? "on" : "hit at " + (c.GetHitPoint() - c.transform.position).magnitude.ToString("0.0", CultureInfo.InvariantCulture))
			+ " " + Drawn(c.GetComponentInChildren<FractBeam>()));
		var gain = PdEngine.Sent(synthSource.GetInstrument().GetComponent().GetComponentName() + "-set-gain").LastOrDefault();
		parts.Add("synth out " + string.Join(" ", nodes.Select(n => n.name.Substring(5) + " " + n.GetOutputSignal().amplitude.ToString("0.0", CultureInfo.InvariantCulture)).ToArray())
			+ ", trigger NodeA>NodeB " + (synthNodeB.IsActive() ? "on" : "off") + ", beams " + string.Join(", ", beams.ToArray()) + string.Format(CultureInfo.InvariantCulture, ", flash {0:0.00}, mute {1:0} (source gain {2})", EffectsManager.Get().WhiteInterpolator.TargetValue,
			synthMute.TargetValue, gain == null ? "-" : gain.Args[0]));
	}

	// A beam as drawn: its length (FractBeam's z scale, from its node to where its beam ends) and whether it shows.
	static string Drawn(FractBeam b)
	{
		return "drawn " + b.transform.localScale.z.ToString("0.0", CultureInfo.InvariantCulture) + (b.renderer.enabled ? " shown" : " hidden");
	}
}
