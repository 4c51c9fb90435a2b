/*
 * Once the synth network is connected, applies a start action directly to the target nodes. It
 * then adds a synth-messenger component and fills its "on" and "off" lists with set-node-active
 * messages for those targets.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.IO;

public class SynthTrigger : MonoBehaviour {
	
	public List<SynthNode> targetNodes = new List<SynthNode>(); 
	public enum ActionType { DoNothing, ActivateTargets, DeactivateTargets }
	public ActionType onStart = ActionType.DoNothing;
	public ActionType onActivate = ActionType.DoNothing;
	public ActionType onDeactivate = ActionType.DoNothing;
	
	// Called after entire synth network arrangement has been connected
	void OnNetworkConnected() {
		SynthNode node = gameObject.GetComponent<SynthNode>();
		// Each call adds another GamePdComponent, created with the network's name and this node's
		// index.
		GamePdComponent messenger = gameObject.AddComponent<GamePdComponent>();
		String networkName = node.GetNetwork().GetGamePdComponent().
			GetComponentName();
		messenger.Create("synth-messenger", networkName, node.GetIndex());
		// Both lists are cleared here, added to per target in the loop, and flushed after it.
		messenger.SendComponentMessage("on", "clear");
		messenger.SendComponentMessage("off", "clear");
		foreach(SynthNode target in targetNodes) {
			if (onStart != ActionType.DoNothing)
				node.GetNetwork().SetNodeActive(target, 
					onStart == ActionType.ActivateTargets);
			// For example, a target with index 3 and onActivate set to DeactivateTargets adds
			// "<network>-graph set-node-active 3 0" to the "on" list.
			if (onActivate != ActionType.DoNothing)
				messenger.SendComponentMessage("on", "add", networkName + "-graph",
					"set-node-active", target.GetIndex(), 
					onActivate == ActionType.ActivateTargets ? 1 : 0);
			if (onDeactivate != ActionType.DoNothing)
				messenger.SendComponentMessage("off", "add", networkName + "-graph",
					"set-node-active", target.GetIndex(), 
					onDeactivate == ActionType.ActivateTargets ? 1 : 0);
		}
		messenger.SendComponentMessage("on", "flush");
		messenger.SendComponentMessage("off", "flush");
	}

}
