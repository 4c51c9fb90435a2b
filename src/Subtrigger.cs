/*
 * Relays this collider's trigger enter and exit events to the parent object as configurable
 * messages.
 */
using UnityEngine;

// just forwards trigger messages to the parent
public class Subtrigger : MonoBehaviour {
	public string enterMessage = "OnTriggerEnter";
	public string exitMessage = "OnTriggerExit";
	
	void OnTriggerEnter(Collider other) {
		// A null or empty name turns forwarding off, and receivers are optional, so an unhandled
		// name is ignored.
		if (enterMessage != null && enterMessage != string.Empty) {
			transform.parent.SendMessage(enterMessage, other, SendMessageOptions.DontRequireReceiver);
		}
	}
	
	void OnTriggerExit(Collider other) {
		if (exitMessage != null && exitMessage != string.Empty) {
			transform.parent.SendMessage(exitMessage, other, SendMessageOptions.DontRequireReceiver);
		}
	}
}
