/*
 * Adds a Rigidbody so the object settles under physics, then removes it after three seconds.
 */
using UnityEngine;
using System.Collections;

public class SettleDoodad : MonoBehaviour {
	void Start() {
		StartCoroutine (Settle ());
	}
	IEnumerator Settle() {
		this.gameObject.AddComponent (typeof(Rigidbody));
		yield return new WaitForSeconds (3);
		Destroy (this.gameObject.rigidbody);
	}
}
