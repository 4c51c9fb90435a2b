/*
 * Counts as solved while every end point is powered, and makes its "SuccessBeam" child a power
 * source exactly while solved.
 */
using System.Linq;
using UnityEngine;

public class PowerBarSynthPuzzle : MonoBehaviour {
	public PowerNode[] endPoints;

	bool solved;

	public bool IsSolved () {
		return this.solved;
	}

	void Update () {
		this.solved = endPoints.All (ep => ep.IsPowered ());
		this.transform.Find ("SuccessBeam").GetComponent<PowerNode> ().SetIsPowerSource (this.solved);
	}
}
