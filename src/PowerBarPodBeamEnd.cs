/*
 * Places one end cap of the parent beam along the beam's local z axis every frame. The near end
 * sits one extrusion behind the origin and is turned 180 degrees. The far end sits at extrusion
 * plus beam length. Its child collider is on layer 0 only at full connectivity, and on layer 2
 * otherwise.
 */
using UnityEngine;

public class PowerBarPodBeamEnd : MonoBehaviour {
	public bool isFarEnd;

	PowerBarPodBeam beam;
	GameObject childCollider;

	void Start () {
		this.beam = Assert.NonNull (this.transform.parent.GetComponent<PowerBarPodBeam> ());
		this.childCollider = transform.Find ("Collider").gameObject;

		if (this.isFarEnd) {
			this.transform.localRotation = Quaternion.identity;
		} else {
			this.transform.localRotation = Quaternion.AngleAxis (180, Vector3.up);
		}

		Reposition ();
	}

	void Update () {
		Reposition ();
	}

	void Reposition () {
		float zpos;
		if (this.isFarEnd) {
			zpos = this.beam.GetExtrusion () + this.beam.GetLength ();
		} else {
			zpos = -this.beam.GetExtrusion ();
		}
		this.transform.localPosition = new Vector3 (0, 0, zpos);

		// collider is disabled until the beam is fully connected
		this.childCollider.layer = this.beam.GetSmoothedConnectivity () == 1 ? 0 : 2;
	}
}
