/*
 * Renders a SynthConnection's beam. Child renderers get the source node's material, or a shared
 * fallback loaded once. On each main-scene update, every child FractBeam is placed from this
 * object to the connection's hit point, with a width driven by a smoothed amplitude.
 */
using UnityEngine;
using System.Collections.Generic;

public class SynthConnectionGraphics : MonoBehaviour {
	const int sides = 6;
	
	static Material circleMaterial;

	static void LoadMaterials() {
		if (circleMaterial == null) {
			circleMaterial = Resources.Load("SynthBeamCircle", typeof(Material)) as Material;
		}
	}
	
	SynthConnection connection;
	
	// ease towards amplitude
	float displayedAmplitude;
	float displayedAmplitudeVelocity;
	
	Renderer[] renderers;
	List<FractBeam> beamGraphics;
	
	void Start() {
		LoadMaterials();
		
		connection = GetComponent<SynthConnection>();
		
		renderers = GetComponentsInChildren<Renderer>();
		Material renderMaterial = connection.GetSource().GetMaterial();
		if (renderMaterial == null) {
			renderMaterial = circleMaterial;
		}
		// set startup values and refreshes shader values (formerly in PD)
		foreach (Renderer renderer in renderers) {
			renderer.material = renderMaterial;
		}
		
		beamGraphics = new List<FractBeam>(GetComponentsInChildren<FractBeam>());
		
		connection.GetSource().WatchOutputSignal();
		SceneManager.Instance.UpdateMain += OnUpdate;
	}
	
	void OnDestroy() {
		SceneManager.Instance.UpdateMain -= OnUpdate;
	}
	
	float CurrentAmplitude() {
		if (connection.GetActive()) {
			return connection.GetSignal().amplitude * connection.GetSource().connectionScale;
		}
		return 0;
	}
	
	void OnUpdate() {
		foreach (Renderer renderer in renderers) {
			renderer.enabled = displayedAmplitude > 0.01;
		}
		
		if (renderers.Length > 0 && renderers[0].enabled) {
			SynthParams signal = connection.GetSignal();
			
			float jitter = 1 + (Random.value - 0.5f) * 0.05f * (signal.distortion + 0.1f);
			
			// Width is jitter times displayed amplitude divided by 10. For example, a displayed
			// amplitude of 1 with distortion 0 gives jitter within 1 ± 0.0025, so a width of about
			// 0.1.
			float amp = displayedAmplitude / 5;
			
			float baseWidth = jitter * amp / 2;
			
			foreach (FractBeam beam in beamGraphics) {
				beam.Place(transform.position, connection.GetHitPoint());
				beam.SetWidth(baseWidth);
			}
		}
		
		// Smoothing runs after drawing, so the beam shows the previous frame's value. When the
		// connection goes inactive it eases toward zero over about 0.1 s, and the renderers are
		// hidden once it falls below 0.01.
		displayedAmplitude = Mathf.SmoothDamp(displayedAmplitude, CurrentAmplitude(), ref displayedAmplitudeVelocity, 0.1f);
	}
}
