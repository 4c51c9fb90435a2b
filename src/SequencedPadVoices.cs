using System.Collections.Generic;
using UnityEngine;

public class SequencedPadVoices : MonoBehaviour
{
	private const int MAX_VOICES = 4;
	
	// Holds a list of the nodes that belong to this group.
	public List<SynthNode> voiceNodes;
	
	// This component will hold PureData instructions to pass through to the
	// supporting voices.
	private GamePdComponent padPolyComponent;
	
	public GamePdComponent GetGamePdComponent()
	{
		return padPolyComponent;
	}
	
	void OnNetworkConnected()
	{
		// The pad-poly component has at most MAX_VOICES node slots, named set-node-1 to
		// set-node-4.
		Assert.Condition(voiceNodes.Count > 0, "SequencedPadVoices has no voice nodes");
		Assert.Condition(voiceNodes.Count <= MAX_VOICES,
						 "SequencedPadVoices has too many voice nodes (max " + MAX_VOICES + ")");
		
		// The network is taken from the first voice, so all voice nodes are expected to share one
		// network.
		SynthPuzzleNetwork network = voiceNodes[0].GetNetwork();
		
		// Register the polyphonic indirection component.
		padPolyComponent = gameObject.AddComponent<GamePdComponent>();
		padPolyComponent.Create("pad-poly", network.GetGamePdComponent().GetComponentName());
		
		// Assign indices to said component.		
		for (int which = 0; which < voiceNodes.Count; which++)
		{
			// Slot names are 1-based: the voice at list index 0 goes to set-node-1.
			padPolyComponent.SendComponentMessage("set-node-" + (which + 1),
												  "float",
												  voiceNodes[which].GetIndex());
		}
	}
}
