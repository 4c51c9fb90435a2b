/*
 * Once the network is connected, copies the configured instrument, beam material and active flag
 * onto the required SynthNode, then optionally activates all its outputs.
 */
using UnityEngine;

[RequireComponent(typeof(SynthNode))]
public class SynthSource : MonoBehaviour {

	public SynthInstrument instrument;
	public Material beamMaterial;
	public bool activate = true;
	public bool connectOutputs = true;

	void OnNetworkConnected() {
		SynthNode node = GetComponent<SynthNode>();
		node.SetInstrument(instrument);
		node.SetMaterial(beamMaterial);
		node.SetActive(activate);
		if (connectOutputs) node.ActivateAllOutputs();
	}
}
