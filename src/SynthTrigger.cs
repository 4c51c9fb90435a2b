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
		GamePdComponent pdc = gameObject.AddComponent<GamePdComponent>();
		// The trigger's messages target the network's graph by this name plus "-graph".
		String gpdc = node.GetNetwork().GetGamePdComponent().
			GetComponentName();
		pdc.Create("synth-messenger", gpdc, node.GetIndex());
		// Clearing both lists first keeps a repeat connect from stacking duplicate actions.
		pdc.SendComponentMessage("on", "clear");
		pdc.SendComponentMessage("off", "clear");
		foreach(SynthNode s in targetNodes) {
			// The start action is applied at once; the activate and deactivate actions are queued
			// as messages.
			if (onStart != ActionType.DoNothing)
				node.GetNetwork().SetNodeActive(s, 
					onStart == ActionType.ActivateTargets);
			if (onActivate != ActionType.DoNothing)
				pdc.SendComponentMessage("on", "add", gpdc + "-graph",
					"set-node-active", s.GetIndex(), 
					onActivate == ActionType.ActivateTargets ? 1 : 0);
			if (onDeactivate != ActionType.DoNothing)
				pdc.SendComponentMessage("off", "add", gpdc + "-graph",
					"set-node-active", s.GetIndex(), 
					onDeactivate == ActionType.ActivateTargets ? 1 : 0);
		}
		// Queued actions take effect only once each list is flushed, so flush must come after the
		// loop.
		pdc.SendComponentMessage("on", "flush");
		pdc.SendComponentMessage("off", "flush");
	}

}
