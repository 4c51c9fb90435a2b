/*
 * Optionally activates its SynthNode at network start, and its outputs once the network is
 * connected.
 */
using UnityEngine;

[RequireComponent(typeof(SynthNode))]
public class SynthSplitter : MonoBehaviour {

	private SynthNode node;
	public bool activate = true;
	public bool connectOutputs = true;
	
	void OnNetworkStart() {
		node = GetComponent<SynthNode>();
		if (activate) node.SetActive(true);
	}

	void OnNetworkConnected() {
		// This depends on node having been set by OnNetworkStart first.
		if (connectOutputs) node.ActivateAllOutputs();
	}

}
