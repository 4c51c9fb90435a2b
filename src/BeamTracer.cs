/*
 * Draws an editor gizmo path from startPoint to endPoint. The path uses steps along two of three
 * horizontal directions 60 degrees apart, with a single vertical rise halfway. RefreshBasis picks
 * the two directions best aligned with the displacement and caches the inverse of the basis
 * matrix. OnDrawGizmos then uses that inverse to split the displacement into per-axis amounts.
 */
using UnityEngine;
using System.Collections.Generic;

using TelmeDor;

public class BeamTracer : MonoBehaviour {
	
	public Transform startPoint;
	public Transform endPoint;
	
	// render functions
	
	const float minLength = 6;
	
	bool initialized = false;
	List<Vector3> directions = new List<Vector3>();
	Matrix4x4 changeOfBasis = new Matrix4x4();
	/// <summary>
	/// basis[1] stays Vector3.up, and slots 0 and 2 start at zero, so the first RefreshBasis always
	/// finds a difference and builds the matrix.
	/// </summary>
	List<Vector3> basis = new List<Vector3>();
	void RefreshBasis() {
		if (!initialized) {
			initialized = true;
			directions = new List<Vector3>();
			directions.Add(Quaternion.Euler(0, 0, 0) * Vector3.forward);
			directions.Add(Quaternion.Euler(0, 60, 0) * Vector3.forward);
			directions.Add(Quaternion.Euler(0, 120, 0) * Vector3.forward);
			
			basis = new List<Vector3>();
			basis.Add(Vector3.zero);
			basis.Add(Vector3.up);
			basis.Add(Vector3.zero);
		}
		
		Vector3 displacement = endPoint.position - startPoint.position;
		
		// I'm pretty sure this sort function gives us only one valid solution
		directions.Sort(delegate(Vector3 a, Vector3 b) {
			return - Mathf.Abs(Vector3.Dot(a, displacement))
				.CompareTo(Mathf.Abs(Vector3.Dot(b, displacement)));
		});
		
		if (basis[0] != directions[0] || basis[2] != directions[1]) {
			basis[0] = directions[0];
			basis[2] = directions[1];
			
			Assert.Condition(Mathf.Abs(Vector3.Dot(basis[0], Vector3.Cross(basis[1], basis[2]))) > 0.01f, "coplanar basis");
			
			changeOfBasis.SetColumn(0, basis[0]);
			changeOfBasis.SetColumn(1, basis[1]);
			changeOfBasis.SetColumn(2, basis[2]);
			changeOfBasis.SetColumn(3, new Vector4(0, 0, 0, 1));
			// Inverting the matrix whose columns are the basis vectors turns a world displacement
			// into its coefficients along basis[0], up and basis[2].
			changeOfBasis = changeOfBasis.inverse;
		}
	}
	
	// use this to visualize tracing - it's different from how the top/bottom calculate segments 
	// because we can't send initial data over
	void OnDrawGizmos() {
		if (startPoint == null || endPoint == null) {
			return;
		}
		
		RefreshBasis();
		
		Vector3 displacement = endPoint.position - startPoint.position;
		
		Vector3 instructions = changeOfBasis * displacement;
		
		// Both horizontal amounts are split into the same number of equal steps, set by the
		// smaller amount divided by minLength. For example, coefficients (18, 2, 13) give
		// floor(13/6) = 2 iterations, drawn as 9, 6.5, a rise of 2, then 9, 6.5.
		int iterations = Mathf.FloorToInt(Mathf.Min(Mathf.Abs(instructions[0]), Mathf.Abs(instructions[2])) / minLength);
		if (iterations < 1) {
			iterations = 1;
		}
		
		Vector3 point = startPoint.position;
		for (int i = 0; i < iterations * 2; i++) {
			if (i == iterations) {
				// C# evaluates arguments left to right, so the first argument is the old point and
				// the second is the advanced one.
				Gizmos.DrawLine(point, point += instructions[1] * basis[1]);
			}
			int index = i % 2 == 0 ? 0 : 2;
			Gizmos.DrawLine(point , point += instructions[index] / iterations * basis[index]);
		}
	}
}
