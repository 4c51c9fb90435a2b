/*
 * Draws one straight beam segment as an 8-vertex box whose two ends can be angled independently.
 * Awake builds the box topology once, naming each corner by bit flags. PutAt moves the corners so
 * each end face lies across its surface normal, aims the particles along the beam and activates
 * the object. Reset hides the object until it is used again.
 */
using UnityEngine;

public class PowerBarSynthBeam : MonoBehaviour {
	/// <summary>
	/// A vertex index is the sum of its flags: PX selects +x, PY selects +y and PZ selects the far
	/// end, so PX|PY|PZ = 7 is the +x, +y corner at the far end, matching Awake's vertex order.
	/// </summary>
	private const int PX = 0x1, PY = 0x2, PZ = 0x4;

	public const float WIDTH = 0.1f;
	public const float HEIGHT = 1;

	private Mesh mesh;
	private Vector3[] vertices;

	public float particleSpeed = 10;

	void Awake () {
		this.mesh = new Mesh ();
		GetComponent<MeshFilter> ().mesh = this.mesh;
		this.vertices = new Vector3[8];

		int i;
		i = 0;
		vertices[i++] = new Vector3 (-WIDTH/2, -HEIGHT/2, 0);
		vertices[i++] = new Vector3 ( WIDTH/2, -HEIGHT/2, 0);
		vertices[i++] = new Vector3 (-WIDTH/2,  HEIGHT/2, 0);
		vertices[i++] = new Vector3 ( WIDTH/2,  HEIGHT/2, 0);
		vertices[i++] = new Vector3 (-WIDTH/2, -HEIGHT/2, 1);
		vertices[i++] = new Vector3 ( WIDTH/2, -HEIGHT/2, 1);
		vertices[i++] = new Vector3 (-WIDTH/2,  HEIGHT/2, 1);
		vertices[i++] = new Vector3 ( WIDTH/2,  HEIGHT/2, 1);

		mesh.vertices = vertices;
		mesh.uv = new Vector2[8];

		// Six faces of two triangles each, three indices per triangle.
		int[] triangles = new int[6 * 6];
		i = 0;
		triangles [i++] = 0;
		triangles [i++] = PZ;
		triangles [i++] = PZ | PY;
		triangles [i++] = PZ | PY;
		triangles [i++] = PY;
		triangles [i++] = 0;

		triangles [i++] = PX;
		triangles [i++] = PX | PY;
		triangles [i++] = PX | PY | PZ;
		triangles [i++] = PX | PY | PZ;
		triangles [i++] = PX | PZ;
		triangles [i++] = PX;

		triangles [i++] = 0;
		triangles [i++] = PX;
		triangles [i++] = PX | PZ;
		triangles [i++] = PX | PZ;
		triangles [i++] = PZ;
		triangles [i++] = 0;

		triangles [i++] = PY;
		triangles [i++] = PY | PZ;
		triangles [i++] = PX | PY | PZ;
		triangles [i++] = PX | PY | PZ;
		triangles [i++] = PX | PY;
		triangles [i++] = PY;

		triangles [i++] = 0;
		triangles [i++] = PX;
		triangles [i++] = PX | PY;
		triangles [i++] = PX | PY;
		triangles [i++] = PY;
		triangles [i++] = 0;

		triangles [i++] = PZ;
		triangles [i++] = PZ | PY;
		triangles [i++] = PX | PY | PZ;
		triangles [i++] = PX | PY | PZ;
		triangles [i++] = PX | PZ;
		triangles [i++] = PZ;
		mesh.triangles = triangles;
	}

	public void PutAt (Vector3 start, Vector3 startNormal, Vector3 end, Vector3 endNormal,
	                   GameObject powerTarget) {
		// Centres the object between the two endpoints and makes start and end relative to it, so
		// the vertices become offsets around the object.
		transform.position = (start + end) / 2;
		start -= transform.position;
		end -= transform.position;

		Vector3 ydisp = new Vector3 (0, HEIGHT / 2, 0);
		// The crosses use opposite orders so both width vectors point the same way for facing
		// normals: a start normal of +z and an end normal of -z both give +x.
		Vector3 startWidthDisp = Vector3.Cross (Vector3.up, startNormal) * WIDTH / 2;
		Vector3 endWidthDisp = Vector3.Cross (endNormal, Vector3.up) * WIDTH / 2;

		vertices [0] = start - startWidthDisp - ydisp;
		vertices [1] = start + startWidthDisp - ydisp;
		// Indices 2 and 3 are only written in a different order; 2 is still PY and 3 is still
		// PX|PY.
		vertices [3] = start + startWidthDisp + ydisp;
		vertices [2] = start - startWidthDisp + ydisp;
		vertices [4] = end - endWidthDisp - ydisp;
		vertices [5] = end + endWidthDisp - ydisp;
		vertices [7] = end + endWidthDisp + ydisp;
		vertices [6] = end - endWidthDisp + ydisp;

		mesh.vertices = vertices;
		mesh.RecalculateBounds ();
		mesh.RecalculateNormals ();

		// Particles flow from start toward end at particleSpeed.
		particleEmitter.worldVelocity = Vector3.Normalize (end - start) * this.particleSpeed;

		gameObject.SetActive (true);
	}

	public void Reset () {
		gameObject.SetActive (false);
	}
}
