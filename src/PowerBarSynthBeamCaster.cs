/*
 * Traces a beam forward from this object every frame, bouncing off colliders tagged "Reflective",
 * and gives power to each PowerNode the beam hits. Segments come from a fixed pool of BEAM_COUNT
 * beams, handed out in order. Segments left unused after the trace are hidden, and the pool index
 * goes back to 0 for the next frame. A single splash object marks the point where the trace ends
 * on a surface.
 */
using UnityEngine;
using System.Collections.Generic;

public class PowerBarSynthBeamCaster : MonoBehaviour {
	public GameObject beamPrefab;
	public GameObject splashPrefab;
	const int BEAM_COUNT = 10;

	PowerNode power;

	int nextBeam;
	PowerBarSynthBeam[] beamPool;
	Transform splash;
	void Start () {
		this.power = Assert.NonNull (GetComponent<PowerNode> ());

		this.beamPool = new PowerBarSynthBeam[BEAM_COUNT];
		for (int i = 0; i < BEAM_COUNT; i++) {
			beamPool[i] = ((GameObject)Instantiate (beamPrefab)).GetComponent<PowerBarSynthBeam> ();
			beamPool[i].transform.parent = this.transform;
			beamPool[i].Reset ();
		}

		this.splash = ((GameObject)Instantiate (this.splashPrefab)).transform;
		this.splash.parent = this.transform;
	}

	void Update () {
		var toPower = new List<PowerNode> ();
		Ray initRay = new Ray (transform.position, transform.forward);
		Cast (initRay, transform.forward, toPower);
		// The output list holds only the nodes hit in this frame's trace.
		this.power.SetOutputs (toPower);

		ResetLeftoverBeams ();
	}

	bool AnyBeamsLeft () {
		return this.nextBeam < BEAM_COUNT;
	}

	void PutBeam (Vector3 start, Vector3 startNormal, Vector3 end, Vector3 endNormal, GameObject powerTarget) {
		beamPool [nextBeam++].PutAt (start, startNormal, end, endNormal, powerTarget);
	}

	void ResetLeftoverBeams () {
		while (nextBeam < BEAM_COUNT) {
			beamPool [nextBeam].Reset ();
			nextBeam++;
		}

		nextBeam = 0;
	}

	void Cast (Ray sourceRay, Vector3 sourceNormal, List<PowerNode> toPower) {
		RaycastHit hit;
		// Starting 0.1 units along the ray keeps a reflected ray from hitting the surface it just
		// left.
		Physics.Raycast (sourceRay.origin + sourceRay.direction * 0.1f, sourceRay.direction, out hit);

		if (hit.collider) {
			PutBeam (sourceRay.origin, sourceNormal, hit.point, hit.normal, hit.collider.gameObject);

			var powerscript = hit.collider.GetComponent<PowerNode> ();
			if (powerscript) {
				toPower.Add (powerscript);
			}

			// Reflection stops once the pool is used up, so a trace has at most BEAM_COUNT
			// segments and the last one gets the splash.
			if (AnyBeamsLeft () && hit.collider.CompareTag ("Reflective")) {
				Vector3 projectedDirection = Vector3.Project (sourceRay.direction, hit.normal);
				// Mirror reflection d - 2 * proj_n(d): d = (1, 0, -1) with n = (0, 0, 1) gives (1,
				// 0, 1). The next line flattens y so the beam stays horizontal, and Unity
				// normalizes the ray's direction.
				Ray newRay = new Ray (hit.point, sourceRay.direction - 2 * projectedDirection);
				newRay.direction = new Vector3 (newRay.direction.x, 0, newRay.direction.z);
				Cast (newRay, hit.normal, toPower);
			} else {
				this.splash.position = hit.point;
				this.splash.forward = hit.normal;
				this.splash.particleEmitter.emit = true;
			}
		} else {
			// A miss draws the segment 100 units out from the origin.
			PutBeam (sourceRay.origin, sourceNormal, sourceRay.origin + sourceRay.direction * 100, -sourceNormal, null);
			this.splash.particleEmitter.emit = false;
		}
	}
}
