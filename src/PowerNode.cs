using UnityEngine;
using System.Linq;
using System.Collections.Generic;

/// <summary>
/// A node of the power-bar puzzles' power graph: powered when it is a source or a powered node
/// outputs to it, so a loop cannot power itself. Sends OnPowerOn or OnPowerOff when that changes.
/// </summary>
public class PowerNode : MonoBehaviour {
	public bool isPowerSource;

	List<PowerNode> outputs = new List<PowerNode> ();
	bool powered;

	static List<PowerNode> nodes = new List<PowerNode> ();
	static bool dirty;

	public bool IsPowered () {
		if (dirty) {
			Propagate ();
		}
		return this.powered;
	}

	public void SetIsPowerSource (bool isSource) {
		if (this.isPowerSource != isSource) {
			this.isPowerSource = isSource;
			Propagate ();
		}
	}

	public void SetOutput (PowerNode output) {
		SetOutputs (new List<PowerNode> { output });
	}

	public void ResetOutput () {
		SetOutputs (new List<PowerNode> ());
	}

	public void SetOutputs (List<PowerNode> newOutputs) {
		if (!newOutputs.SequenceEqual (this.outputs)) {
			this.outputs = newOutputs;
			Propagate ();
		}
	}

	void Awake () {
		nodes.Add (this);
		dirty = true;
	}

	/// <summary>
	/// A scene sets isPowerSource after Awake, so the first full pass runs here.
	/// </summary>
	void Start () {
		Propagate ();
	}

	void OnDestroy () {
		nodes.Remove (this);
		dirty = true;
	}

	/// <summary>
	/// Marks every node reached from a source, then tells each node whose state changed.
	/// </summary>
	static void Propagate () {
		dirty = false;
		var reached = new HashSet<PowerNode> ();
		var open = new Stack<PowerNode> (nodes.Where (n => n.isPowerSource));
		while (open.Count > 0) {
			var node = open.Pop ();
			if (node != null && reached.Add (node)) {
				node.outputs.ForEach (open.Push);
			}
		}
		foreach (var node in nodes.ToArray ()) {
			if (node.powered != reached.Contains (node)) {
				node.powered = !node.powered;
				node.SendMessage (node.powered ? "OnPowerOn" : "OnPowerOff", SendMessageOptions.DontRequireReceiver);
			}
		}
	}
}
