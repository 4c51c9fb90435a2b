using System.Collections.Generic;
using UnityEngine;

// The synth beam puzzle graph, one per scene: numbers its nodes, connects them, decides their signals and tells its Pd patch.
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
			foreach (SynthNode destination in n.outputs) {
				Link link = new Link { from = n, to = destination };
				link.connection = connectionPrefab ? (SynthConnection)Instantiate(connectionPrefab) : new GameObject("SynthConnection").AddComponent<SynthConnection>();
				link.connection.gameObject.SetActive(true);
				link.connection.transform.position = n.transform.position;
				link.connection.transform.parent = n.transform;
				links.Add(link);
				link.connection.Initialize(this, n, destination);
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
	/// a SynthTrigger's node whose signal comes on sets its targets by onActivate, and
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
				SynthParams received = null;
				if (n.GetInstrument() != null) {
					if (n.active) received = new SynthParams(0, SynthParams.WaveShape.Any, n.GetInstrument().gain, 0);
				} else {
					foreach (Link link in links) {
						if (link.to == n && Live(link) && !link.blocked && (received == null || link.from.output.amplitude > received.amplitude)) received = link.from.output;
					}
				}
				SynthParams output = n.active && received != null ? n.Modulated(received) : nothing;
				changed |= (received == null) != (n.received == null) || !Same(output, n.output);
				n.received = received;
				n.output = output;
			}
		}
		for (int i = 0; i < nodes.Count; i++) {
			SynthParams output = nodes[i].output;
			if (!Same(output, before[i])) {
				component.SendComponentMessage("graph", "set-node-signal", i, output.midiNote, (int)output.waveShape, output.amplitude, output.distortion);
			}
		}
		foreach (Link link in links) {
			if (Live(link) != link.live || link.blocked != link.toldBlocked) {
				link.live = Live(link);
				link.toldBlocked = link.blocked;
				link.connection.OnConnectionChange(link.live, link.blocked);
			}
		}
		foreach (SynthNode n in nodes) {
			SynthTrigger trigger = n.GetComponent<SynthTrigger>();
			bool on = n.output.amplitude > 0;
			if (trigger != null && on != signalled.Contains(n)) {
				if (on) signalled.Add(n); else signalled.Remove(n);
				SynthTrigger.ActionType action = on ? trigger.onActivate : trigger.onDeactivate;
				if (action != SynthTrigger.ActionType.DoNothing) {
					foreach (SynthNode target in trigger.targetNodes) {
						SetNodeActive(target, action == SynthTrigger.ActionType.ActivateTargets);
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
