/*
 * Decides whether the beam from this object links to a pod, and routes this PowerNode's output to
 * that pod. On each physics step it waits until the rotation has stayed unchanged for
 * STABILITY_REQUIRED seconds while powered. It then raycasts forward, and a head-on hit on a
 * "PowerBarPod" sets the hit object's parent PowerNode as output and records the length. Any
 * rotation change drops the link. Update eases a 0-to-1 connectivity value that other components
 * read to size the beam.
 */
using UnityEngine;

public class PowerBarPodBeam : MonoBehaviour {
	private const float STABILITY_REQUIRED = 0.20f;

	public float extrusionDepth = 15;
	Quaternion lastRotation;
	float stability;
	float length;
	bool isConnected = false;

	public bool IsConnected () {
		return this.isConnected;
	}

	private float smoothedConnectivity;
	private float smoothedConnectivityVelocity;
	public float GetSmoothedConnectivity () {
		return this.smoothedConnectivity;
	}

	public float GetExtrusion () {
		// Maps connectivity 0..1 onto 0.1..extrusionDepth; with the default depth of 15, a
		// connectivity of 0.5 gives 0.5 * 14.9 + 0.1 = 7.55.
		return GetSmoothedConnectivity () * (this.extrusionDepth - 0.1f) + 0.1f;
	}

	public float GetLength () {
		return this.length;
	}

	PowerNode powerNode;
	void Start () {
		this.powerNode = GetComponent<PowerNode> ();
		if (this.powerNode.IsPowered ()) {
			OnPowerOn ();
		} else {
			OnPowerOff ();
		}
	}

	void Update () {
		this.smoothedConnectivity = Mathf.SmoothDamp (this.smoothedConnectivity, IsConnected () ? 1 : 0, ref this.smoothedConnectivityVelocity, 0.3f);
		if (IsConnected () && this.smoothedConnectivity > 0.99) {
			this.smoothedConnectivity = 1;
		}
		if (!IsConnected () && this.smoothedConnectivity < 0.01) {
			this.smoothedConnectivity = 0;
		}
	}

	void OnPowerOn () {
		this.renderer.enabled = true;
	}

	void OnPowerOff () {
		this.renderer.enabled = false;
		this.isConnected = false;
	}

	void FixedUpdate () {
		UpdateConnection ();
	}

	void UpdateConnection () {
		// Stability builds up only while the rotation stays exactly equal to the last one seen;
		// any turn restarts the wait and clears the output at once.
		if (this.lastRotation == this.transform.rotation) {
			this.stability += Time.deltaTime;
		} else {
			this.stability = 0;
			this.isConnected = false;
			this.powerNode.ResetOutput ();
			this.lastRotation = this.transform.rotation;
		}

		if (this.stability >= STABILITY_REQUIRED && this.powerNode.IsPowered () && !this.isConnected) {
			RaycastHit hit;
			Physics.Raycast (this.transform.position, this.transform.forward, out hit);
			if (hit.collider && hit.collider.CompareTag ("PowerBarPod")) {
				// For unit vectors, |normal + forward| is below 0.05 only when the surface faces
				// back along the beam within roughly 2.9 degrees, so glancing hits do not connect.
				if ((hit.normal + this.transform.forward).sqrMagnitude < 0.05 * 0.05) {
					this.powerNode.SetOutput (hit.transform.parent.GetComponent<PowerNode> ());
					this.isConnected = true;
					this.length = (hit.point - this.transform.position).magnitude;
					return;
				}
			}

			// A failed attempt resets stability, so the next raycast waits another
			// STABILITY_REQUIRED seconds; a length of 1000 marks the beam as reaching nothing.
			this.stability = 0;
			this.length = 1000;
		}
	}
}
