/*
 * Draws the beam as a bundle of thin triangular prisms ("rays") that share one mesh. Each prism's
 * length is kept matched to a raycast from its own position, so the beam stops where it meets
 * geometry. Start lays the prisms out on a subdivided triangular grid and writes the index data
 * once. Each BeamRay then writes straight into the shared vertex array. Update uploads that array
 * only after the extrusion or some ray's length has changed. A coroutine spreads the raycasts over
 * physics steps.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PowerBarPodBeamMesh : MonoBehaviour {
	const int raysPerFrame = 8;

	static Quaternion flip = Quaternion.AngleAxis (180, Vector3.forward);

	Mesh mesh;
	Vector3[] vertices;

	List<BeamRay> rays;
	List<BeamRay> centerRays;

	PowerBarPodBeam beam;
	void Start () {
		this.beam = GetComponent<PowerBarPodBeam> ();

		// The sizes assume 4 prisms per subdivision level and six top-level triangles: with subdiv
		// 2 that is 16 * 6 = 96 prisms, so 576 vertices and 2304 triangle indices.
		int subdiv = 2; // each subd quadruples total number of triangles
		float maxWidth = Mathf.Pow (2, subdiv) * BeamRay.WIDTH;
		int triangleCount = ((int)Mathf.Pow (4, subdiv)) * 6;

		this.mesh = new Mesh ();
		GetComponent<MeshFilter> ().mesh = this.mesh;

		vertices = new Vector3[BeamRay.VERTEX_COUNT * triangleCount];
		this.rays = new List<BeamRay> ();
		int[] triangles = new int[BeamRay.TRIANGLE_COUNT * 3 * triangleCount];

		int nextVertex = 0;
		int nextTriangle = 0;
		System.Action<int, float, Vector3, Quaternion> makeTriangle = null;
		// At depth 0 it creates a BeamRay whose slice of the vertex and triangle arrays starts at
		// the running offsets. At other depths it splits into a flipped centre triangle plus
		// corner triangles at half width. The delegate is declared as null first so that the
		// lambda can call itself.
		makeTriangle = (int subd, float width, Vector3 position, Quaternion rotation) => {
			if (subd == 0) {
				this.rays.Add (new BeamRay ((Vector2)position, rotation, vertices, nextVertex, triangles, nextTriangle));
				nextVertex += BeamRay.VERTEX_COUNT;
				nextTriangle += BeamRay.TRIANGLE_COUNT * 3;
			} else {
				makeTriangle (subd - 1, width / 2, position, rotation * flip);
				foreach (var pt in Geometry.UnitTriangle ()) {
					makeTriangle (subd - 1, width / 2, position + rotation * ((Vector3)pt * (width / 2)), rotation);
				}
			}
		};

		foreach (Vector2 pt in Geometry.UnitTriangle()) {
			makeTriangle (subdiv, maxWidth, (Vector3)(pt * maxWidth), flip);
			makeTriangle (subdiv, maxWidth, -(Vector3)(pt * maxWidth), Quaternion.identity);
		}
		this.mesh.vertices = this.vertices;
		// Every UV stays zero; the array only has to match the vertex count.
		this.mesh.uv = new Vector2[this.vertices.Length];
		this.mesh.triangles = triangles;
		this.mesh.RecalculateBounds ();
		this.mesh.RecalculateNormals ();

		this.centerRays = new List<BeamRay> ();
		foreach (BeamRay br in rays) {
			// Only prisms within 1 unit of the centre get extrusion, so only the central part of
			// the bundle extends behind the origin and past the far end.
			if (br.position.sqrMagnitude < 1) {
				this.centerRays.Add (br);
			}
		}

		StartCoroutine (UpdateLoop ());
	}

	float extrusion;
	void Update () {
		UpdateExtrusion ();
		FlushVertices ();
	}

	void UpdateExtrusion () {
		float newExtrusion = this.beam.GetExtrusion ();
		// Compared exactly, so once the extrusion settles there are no more uploads from this
		// path.
		if (newExtrusion != this.extrusion) {
			foreach (var br in this.centerRays) {
				br.SetExtrusion (newExtrusion);
			}

			this.verticesDirty = true;
			this.extrusion = newExtrusion;
		}
	}

	bool verticesDirty = true;
	void FlushVertices () {
		if (this.verticesDirty) {
			this.mesh.vertices = this.vertices;
			this.mesh.RecalculateBounds ();
			this.verticesDirty = false;
		}
	}

	IEnumerator UpdateLoop () {
		while (true) {
			int i = 0;
			while (i < this.rays.Count) {
				// Indices from 8k to 8k+7 run between two yields, so each physics step performs at
				// most 8 raycasts; a jump of 4 only happens from a multiple of 4, so no multiple
				// of 8 is skipped.
				if (i % raysPerFrame == 0) {
					yield return new WaitForFixedUpdate ();
				}

				BeamRay br = this.rays[i];
				Vector3 position = transform.TransformPoint ((Vector3)br.position);
				RaycastHit hit;
				Physics.Raycast (position, transform.forward, out hit);

				float length;
				if (hit.collider) {
					// The length is measured from the beam object's origin, not from this ray's
					// own offset start point.
					length = (hit.point - transform.position).magnitude;
				} else {
					length = 1000;
				}

				if (br.IsDifferentLength (length)) {
					this.verticesDirty = true;
					br.SetLength (length);
					i++;
				} else if (i % 4 == 0) {
					i += 4;
				} else {
					i++;
				}
			}
		}
	}
}

/// <summary>
/// One prism of the bundle: vertices vo..vo+2 form the back triangle and vo+3..vo+5 the front
/// triangle, joined by 8 triangles (two end caps and three sides of two triangles each). It writes
/// only into its own slice of arrays that the mesh component owns.
/// </summary>
class BeamRay {
	public const int VERTEX_COUNT = 6;
	public const int TRIANGLE_COUNT = 8;
	public const float WIDTH = 1f;

	public Vector2 position;
	Quaternion rotation;
	float length;
	float extrusion;

	Vector3[] vertices;
	int vertexOffset;

	public BeamRay (Vector2 position, Quaternion rotation, Vector3[] vertices, int vertexOffset, int[] triangles, int triangleOffset) {
		this.position = position;
		this.rotation = rotation;
		this.vertices = vertices;
		this.vertexOffset = vertexOffset;

		// Every prism starts at length 300 until its first raycast result arrives.
		SetLength (300);

		int vo = vertexOffset;
		int ti = triangleOffset;

		triangles [ti++] = vo;
		triangles [ti++] = vo + 1;
		triangles [ti++] = vo + 2;

		triangles [ti++] = vo + 3 + 2;
		triangles [ti++] = vo + 3 + 1;
		triangles [ti++] = vo + 3;

		triangles [ti++] = vo;
		triangles [ti++] = vo + 2;
		triangles [ti++] = vo + 3 + 2;

		triangles [ti++] = vo + 3 + 2;
		triangles [ti++] = vo + 3;
		triangles [ti++] = vo;

		triangles [ti++] = vo + 1;
		triangles [ti++] = vo + 3 + 1;
		triangles [ti++] = vo + 3 + 2;

		triangles [ti++] = vo + 3 + 2;
		triangles [ti++] = vo + 2;
		triangles [ti++] = vo + 1;

		triangles [ti++] = vo;
		triangles [ti++] = vo + 3;
		triangles [ti++] = vo + 3 + 1;

		triangles [ti++] = vo + 3 + 1;
		triangles [ti++] = vo + 1;
		triangles [ti++] = vo;
	}

	public void SetExtrusion (float extrusion) {
		this.extrusion = extrusion;
		UpdateGeometry ();
	}

	public bool IsDifferentLength (float length) {
		// Changes of 0.05 or less are ignored, so small raycast jitter does not mark the vertices
		// dirty.
		return Mathf.Abs (length - this.length) > 0.05;
	}

	public void SetLength (float length) {
		this.length = length;
		UpdateGeometry ();
	}

	void UpdateGeometry () {
		int vo = this.vertexOffset;
		foreach (var pt in Geometry.UnitTriangle()) {
			var v = (Vector3)(position) + rotation * (Vector3)pt * WIDTH;

			// The back face lies extrusion behind z = 0 and the front face at length + extrusion;
			// with length 10 and extrusion 2, the prism spans z from -2 to 12.
			this.vertices[vo] = v - (Vector3.forward * this.extrusion);
			this.vertices[vo + 3] = v + (Vector3.forward * (this.length + this.extrusion));
			vo++;
		}
	}
}
