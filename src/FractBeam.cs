/*
 * Stretches a beam along its local z axis between two points and keeps its cap children from
 * stretching with it. Place and SetWidth change the beam's scale and then call RefreshCaps. Each
 * time the beam is rendered, its direction in camera space is passed to the materials of the beam
 * and each cap.
 */
using UnityEngine;
using System.Collections.Generic;

public class FractBeam : MonoBehaviour
{
	public List<Transform> caps;
	
	private float originalWidth;

	void Awake()
	{
		// SetWidth scales relative to this initial x scale, so Awake must run before SetWidth.
		originalWidth = transform.localScale.x;
	}

	void Start()
	{
		RefreshCaps();
	}
	
	public void Place(Vector3 from, Vector3 to)
	{
		transform.position = from;
		transform.LookAt(to);
		transform.localScale = new Vector3(transform.localScale.x, transform.localScale.y, (to - from).magnitude);
		
		RefreshCaps();
	}
	
	public void SetWidth(float width)
	{
		transform.localScale = new Vector3(width * originalWidth, width * originalWidth, transform.localScale.z);
		
		RefreshCaps();
	}
	
	void SetLength(float length)
	{
		Vector3 scale = transform.localScale;
		scale.z = length;
		transform.localScale = scale;
	}
	
	void RefreshCaps()
	{
		// This assumes the caps are children of the beam. For example, width 0.5 and length 10
		// give a cap z scale of 0.05, so the cap's world depth matches the beam's width.
		var invScale = new Vector3(1.0f, 1.0f, transform.localScale.x / transform.localScale.z);
		foreach(var cap in caps)
		{
			// The sign keeps a cap that is flipped to face the other end flipped.
			cap.localScale = new Vector3(invScale.x, invScale.y, invScale.z * Mathf.Sign(cap.localScale.z));
		}
	}
	
	void OnWillRenderObject()
	{
		// Casting the Vector3 to a Vector4 gives w = 0, so only rotation applies, not translation.
		var beamDirection = (Vector3)(Camera.current.worldToCameraMatrix * (Vector4)transform.forward);
		renderer.material.SetVector("_BeamDirection", beamDirection);
		foreach (var cap in caps)
			cap.renderer.material.SetVector("_BeamDirection", beamDirection);
	}
}
