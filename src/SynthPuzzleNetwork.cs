using System.Collections.Generic;
using UnityEngine;

// The game's synth beam puzzle graph, one per scene: numbers its nodes, connects them, decides their signals and tells its Pd patch.
public class SynthPuzzleNetwork : MonoBehaviour {

	public static SynthPuzzleNetwork instance;

	/// <summary>
	/// Copied for each node output (its beam graphics); without it a bare SynthConnection is made.
	/// </summary>
	public SynthConnection connectionPrefab;

	private class Link {
		public SynthNode from, to;
		public SynthConnection connection;
		public bool active, blocked = true, live, toldBlocked = true;
	}

	internal List<SynthNode> nodes;
	private List<Link> links = new List<Link>();
	private HashSet<SynthNode> signalled = new HashSet<SynthNode>();
	private GamePdComponent component;

	void Awake() {
		instance = this;
		component = gameObject.AddComponent<GamePdComponent>();
		component.Create("synth-network");
	}

	/// <summary>
	/// Once every object has started (so that what listens for InstrumentSourceCreated is subscribed), every SynthNode in
	/// the scene is numbered, hears OnNetworkStart, gets a connection per output, then hears OnNetworkConnected.
	/// </summary>
	void Update() {
		if (nodes == null) {
			Connect();
		}
	}

	void Connect() {
		nodes = new List<SynthNode>((SynthNode[])FindObjectsOfType(typeof(SynthNode)));
		foreach (SynthNode n in nodes) {
			n.network = this;
		}
		foreach (SynthNode n in nodes) {
			n.SendMessage("OnNetworkStart", SendMessageOptions.DontRequireReceiver);
		}
		foreach (SynthNode n in nodes) {
			foreach (SynthNode o in n.outputs) {
				Link l = new Link { from = n, to = o };
				l.connection = connectionPrefab ? (SynthConnection)Instantiate(connectionPrefab) : new GameObject("SynthConnection").AddComponent<SynthConnection>();
				l.connection.gameObject.SetActive(true);
				l.connection.transform.position = n.transform.position;
				l.connection.transform.parent = n.transform;
				links.Add(l);
				l.connection.Initialize(this, n, o);
			}
		}
		foreach (SynthNode n in nodes) {
			n.SendMessage("OnNetworkConnected", SendMessageOptions.DontRequireReceiver);
		}
	}

	public GamePdComponent GetGamePdComponent() {
		return component;
	}

	public string GetComponentName() {
		return component.GetComponentName();
	}

	public int GetNodeIndex(SynthNode node) {
		return nodes.IndexOf(node);
	}

	public void SetNodeActive(SynthNode node, bool active) {
		node.active = active;
		component.SendComponentMessage("graph", "set-node-active", node.GetIndex(), active ? 1 : 0);
		Refresh();
	}

	public void SetConnectionActive(SynthNode source, SynthNode destination, bool active) {
		links.Find(l => l.from == source && l.to == destination).active = active;
		component.SendComponentMessage("graph", "set-connection-active", source.GetIndex(), destination.GetIndex(), active ? 1 : 0);
		Refresh();
	}

	public void SetConnectionBlocked(SynthNode source, SynthNode destination, bool blocked) {
		links.Find(l => l.from == source && l.to == destination).blocked = blocked;
		component.SendComponentMessage("graph", "set-connection-blocked", source.GetIndex(), destination.GetIndex(), blocked ? 1 : 0);
		Refresh();
	}

	/// <summary>
	/// A source receives its instrument's signal while active; another node the loudest signal sent to it through an active,
	/// unblocked connection by an active node that receives. An active node passes on what it receives, modulated; otherwise
	/// nothing. Changed signals go to the patch, and each connection whose beam is live or blocked anew hears of it. Last,
	/// as the patch's synth-messenger did, a SynthTrigger's node whose signal comes on sets its targets by onActivate, and
	/// one whose signal goes off by onDeactivate.
	/// </summary>
	internal void Refresh() {
		List<SynthParams> before = nodes.ConvertAll(n => n.output);
		SynthParams nothing = new SynthParams(0, SynthParams.WaveShape.Any, 0, 0);
		foreach (SynthNode n in nodes) {
			n.received = null;
			n.output = nothing;
		}
		bool changed = true;
		for (int pass = 0; changed && pass <= nodes.Count; pass++) {
			changed = false;
			foreach (SynthNode n in nodes) {
				SynthParams r = null;
				if (n.GetInstrument() != null) {
					if (n.active) r = new SynthParams(0, SynthParams.WaveShape.Any, n.GetInstrument().gain, 0);
				} else {
					foreach (Link l in links) {
						if (l.to == n && Live(l) && !l.blocked && (r == null || l.from.output.amplitude > r.amplitude)) r = l.from.output;
					}
				}
				SynthParams o = n.active && r != null ? n.Modulated(r) : nothing;
				changed |= (r == null) != (n.received == null) || !Same(o, n.output);
				n.received = r;
				n.output = o;
			}
		}
		for (int i = 0; i < nodes.Count; i++) {
			SynthParams o = nodes[i].output;
			if (!Same(o, before[i])) {
				component.SendComponentMessage("graph", "set-node-signal", i, o.midiNote, (int)o.waveShape, o.amplitude, o.distortion);
			}
		}
		foreach (Link l in links) {
			if (Live(l) != l.live || l.blocked != l.toldBlocked) {
				l.live = Live(l);
				l.toldBlocked = l.blocked;
				l.connection.OnConnectionChange(l.live, l.blocked);
			}
		}
		foreach (SynthNode n in nodes) {
			SynthTrigger t = n.GetComponent<SynthTrigger>();
			bool on = n.output.amplitude > 0;
			if (t != null && on != signalled.Contains(n)) {
				if (on) signalled.Add(n); else signalled.Remove(n);
				SynthTrigger.ActionType a = on ? t.onActivate : t.onDeactivate;
				if (a != SynthTrigger.ActionType.DoNothing) {
					foreach (SynthNode s in t.targetNodes) {
						SetNodeActive(s, a == SynthTrigger.ActionType.ActivateTargets);
					}
				}
			}
		}
	}

	private static bool Live(Link l) {
		return l.active && l.from.active && l.from.received != null;
	}

	private static bool Same(SynthParams a, SynthParams b) {
		return a.midiNote == b.midiNote && a.waveShape == b.waveShape && a.amplitude == b.amplitude && a.distortion == b.distortion;
	}
}
