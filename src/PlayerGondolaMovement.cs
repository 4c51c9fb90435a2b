/*
 * Moves the player along a Catmull-Rom spline through a gondola path, with gravity off during the
 * ride. StartMovement works through the instance set in Awake and turns the node path into
 * positions that begin at the player's current position. FixedUpdate advances t by one segment
 * every timePerNode seconds, places the player on the spline and turns them by a smoothed share of
 * the change in heading. At the last point it restores gravity and clears the path.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PlayerGondolaMovement : MonoBehaviour {
	
	static PlayerGondolaMovement instance;

    public FractCharacterController characterController;
    public float timePerNode = 1.0f;
    public float angleSmoothing = 0.08f;
    private float t;
    private float angleDelta;
    private IList<Vector3> path;
    static readonly Vector3 Offset = new Vector3(0,0.0f,0);

	public static void StartMovement(GondolaNode from, GondolaNode to)
	{
        var path = GondolaNode.GetPath(from, to);
        // With no graph the path is null, and nothing moves.
        if (path != null)
        {
            var positions = new List<Vector3>();
            positions.Add(instance.transform.position);
            foreach (var node in path)
                positions.Add(node.transform.position + Offset);

            instance.path = positions;
            instance.t = 0.0f;
            instance.angleDelta = 0.0f;
        }
	}
	
	static float VectorToAngle(Vector3 direction)
	{
	    return Quaternion.LookRotation(direction).eulerAngles.y;
	}
	
	static int ClampIndex(int i, int length)
	{
	    if (i < 0)
	        return 0;
	    else if (i >= length)
	        return length - 1;
	    else
	        return i;
	}

	/// <summary>
	/// The whole part of t picks the segment p1 to p2, and clamped neighbours repeat the end
	/// points. For example, with 4 points and t = 0.3 the points are path[0], path[0], path[1] and
	/// path[2].
	/// </summary>
	static void GetPoints(IList<Vector3> path, float t, out Vector3 p0, out Vector3 p1, out Vector3 p2, out Vector3 p3)
	{
        int nodeIndex = Mathf.FloorToInt(t);
        p0 = path[ClampIndex(nodeIndex - 1, path.Count)];
        p1 = path[ClampIndex(nodeIndex, path.Count)];
        p2 = path[ClampIndex(nodeIndex + 1, path.Count)];
        p3 = path[ClampIndex(nodeIndex + 2, path.Count)];
	}
	
    static Vector3 SampleSpline(IList<Vector3> path, float t)
    {
        Vector3 p0, p1, p2, p3;
        int nodeIndex = Mathf.FloorToInt(t);
        GetPoints(path, t, out p0, out p1, out p2, out p3);
        // The fractional part runs from 0 to 1 within the segment: 0 gives p1 and 1 gives p2.
        return CatmullRom(t - nodeIndex, p0, p1, p2, p3);
    }
    
    static Vector3 SampleSplineDerivative(IList<Vector3> path, float t)
    {
        Vector3 p0, p1, p2, p3;
        int nodeIndex = Mathf.FloorToInt(t);
        GetPoints(path, t, out p0, out p1, out p2, out p3);
        return CatmullRomDerivative(t - nodeIndex, p0, p1, p2, p3);
    }

    static Vector3 CatmullRom(float t, Vector3 p0, Vector3 p1, Vector3 p2, Vector3 p3)
    {
        return 0.5f * (2.0f * p1 + t * (-p0 + p2) + t * t * (2.0f * p0 - 5.0f * p1 + 4.0f * p2 - p3) + t * t * t * (-p0 + 3.0f * p1 - 3.0f * p2 + p3));
    }
    
    /// <summary>
    /// Derivative of CatmullRom with respect to the segment-local t; it gives the tangent used for
    /// heading.
    /// </summary>
    static Vector3 CatmullRomDerivative(float t, Vector3 p0, Vector3 p1, Vector3 p2, Vector3 p3)
    {
        return 0.5f * (-p0 + p2 + 2.0f * t * (2.0f * p0 - 5.0f * p1 + 4.0f * p2 - p3) + 3.0f * t * t * (-p0 + 3.0f * p1 - 3.0f * p2 + p3));
    }

    void Awake()
    {
        instance = this;
	}
	
	void FixedUpdate()
	{
		if (path != null)
		{
			characterController.GravityEnabled = false;
		    
		    var lastDirection = SampleSplineDerivative(path, t);
		    // Clamped to the last index, where p1 and p2 both clamp to the final point, so the
		    // spline returns it exactly. In FixedUpdate, Time.deltaTime is the fixed step, e.g.
		    // 0.02 / 1 adds 0.02 per step.
		    t = Mathf.Min(path.Count - 1, t + Time.deltaTime / timePerNode);
		    var direction = SampleSplineDerivative(path, t);

		    transform.position = SampleSpline(path, t);

		    // The tangent is zero where consecutive points coincide, such as the start point and
		    // the first node, and then turning is skipped.
		    if (lastDirection != Vector3.zero && direction != Vector3.zero) {
			    // The heading change between the two tangents is wrapped to -180..180 and added to
			    // the pending turn.
			    angleDelta += Mathf.DeltaAngle(0.0f, Quaternion.FromToRotation(lastDirection, direction).eulerAngles.y);
			    // Applies the fraction 1 - angleSmoothing^dt of the pending turn; with 0.08 and dt
			    // 0.02 that is about 4.9% per step, independent of step size, and the rest carries
			    // over.
			    var fixedAngleDelta = angleDelta * (1.0f - Mathf.Pow(angleSmoothing, Time.deltaTime));
			    angleDelta -= fixedAngleDelta;
			    transform.rotation *= Quaternion.Euler(0, fixedAngleDelta, 0);
			}

			// At the end, progress resets, gravity returns and FixedUpdate stops moving the
			// player.
			if (t >= path.Count - 1)
			{
				t = 0.0f;
				characterController.GravityEnabled = true;
				path = null;
			}
		}
	}
}
