/*
 * On Awake, reparents this object under parent and snaps it to the parent's pivot.
 */
using UnityEngine;

public class AttachTo : MonoBehaviour {
	// The desired parent transform
	public Transform parent;
	
	void Awake() {
		transform.parent = parent;
		transform.localPosition = Vector3.zero;
		transform.localRotation = Quaternion.identity;
	}
}
