/*
 * Keeps the scene's point and spot lights within a budget. On the first update it gathers every
 * enabled non-directional light. Each frame it re-weights up to 100 of them in round-robin order,
 * sorts them by weight, lets the top 50 show and fades each light toward its showing state. Debug
 * keys K and L force all lights on or off, and J prints counts.
 */
using UnityEngine;
using System.Collections.Generic;

public class LightManager : MonoBehaviour
{
	/// <summary>
	/// Threshold and ThresholdBuffer are not read.
	/// </summary>
	private const float Threshold = 0.2792527f;
	private const float ThresholdBuffer = 0.017453294f;
	private const int LightsToAllow = 50;
	private const float CloseDistance = 50.0f;
	private const float CloseLightWeightOffset = 100.0f;
	
	/// <summary>
	/// Debug overrides; turning one on turns the other off.
	/// </summary>
	private static bool allOn;
	private static bool allOff;

	private List<LightFader> lightFaders;
	private List<LightFader> sortedLightFaders;

	private int traversalIndex;
	
	private void Update()
	{
		// Detect toggling things
		if (DebugMode.IsOn() && Input.GetKeyDown(KeyCode.K))
		{
			allOn = !allOn;
			if (allOn)
			{
				allOff = false;
			}
			print("all on: " + allOn);
		}
		else if (DebugMode.IsOn() && Input.GetKeyDown(KeyCode.L))
		{
			allOff = !allOff;
			if (allOff)
			{
				allOn = false;
			}
			print("all off: " + allOff);
		}
		
		// Get lights
		if (lightFaders == null)
		{
			lightFaders = new List<LightFader>();
			sortedLightFaders = new List<LightFader>();
			var lights = FindObjectsOfType(typeof(Light));
			for (int i = 0; i < lights.Length; i++)
			{
				var light = (Light) lights[i];
				if (light.enabled && light.type != LightType.Directional)
				{
					var lightFader = new LightFader(this.transform, light);
					lightFaders.Add(lightFader);
					sortedLightFaders.Add(lightFader);
				}
			}
		}

		// Traverse
		for (int i = 0; i < System.Math.Min(lightFaders.Count, 100); i++)
		{
			var lightFader = lightFaders[traversalIndex];
			if (lightFader != null)
			{
				lightFader.RefreshWeight();
			}
			traversalIndex = (traversalIndex + 1) % lightFaders.Count;
		}

		// Only Show the highest weighted lights
		sortedLightFaders.Sort((a, b) => b.Weight.CompareTo(a.Weight));
		for (int i = 0; i < LightsToAllow && i < sortedLightFaders.Count; i++)
		{
			// Even within the top 50, a light with zero weight, such as one beyond the weather
			// clip range, stays hidden.
			sortedLightFaders[i].Showing = !allOff && sortedLightFaders[i].Weight > 0;
		}

		// If there are more lights in the scene, 
		// it's better to just show them all than to sort all the lights
		for (int i = LightsToAllow; i < sortedLightFaders.Count; i++)
		{
			// Lights past the budget show only while the all-on override is set.
			sortedLightFaders[i].Showing = allOn;
		}

		// Fade showing of lights
		foreach (var lightFader in sortedLightFaders)
		{
			// Skips lights already at their target fade level.
			if (lightFader.NeedsUpdate)
			{
				lightFader.Update();
			}
		}
		
		// Check status
		if (DebugMode.IsOn() && Input.GetKeyDown(KeyCode.J))
		{
			var shownLights = 0;
			var hiddenLights = 0;
			foreach (var lightFader in lightFaders)
			{
				if(lightFader.light.enabled)
				{
					shownLights++;
				}
				else
				{
					hiddenLights++;
				}
			}
			print("LightManager: " + shownLights + " lights active, " + hiddenLights + " lights hidden");
		}
	}
	
	// Manages fading and which cameras show the light
	private class LightFader
	{
		private Transform viewerTransform;
		public Light light;
		private Color originalColor;
		
		private float fadeState;
		private float fadeVelocity;

		public bool Showing { get; set; }

		public LightFader(Transform viewerTransform, Light lightToFade)
		{
			this.light = lightToFade;
			this.originalColor = light.color;
			this.Showing = light.enabled;
			this.fadeState = Showing ? 1 : 0;
			this.viewerTransform = viewerTransform;
			RefreshWeight();
		}

		/// <summary>
		/// True while the fade level hasn't reached 1 for a shown light or 0 for a hidden one.
		/// </summary>
		public bool NeedsUpdate { get { return fadeState != (Showing ? 1 : 0); } }

		public float Weight { get; private set; }

		public void RefreshWeight()
		{
			// Weight is range squared over distance squared, capped at 100, plus 100 within 50
			// units. For example, a point light with range 10 at 20 units gives 100/400 = 0.25,
			// plus 100 = 100.25; a spot light's range is doubled first.
			var distanceSquared = (light.transform.position - this.viewerTransform.position).sqrMagnitude;

			var lightRange = light.range;
			if (light.type == LightType.Spot)
			{
				lightRange *= 2;
			}
			
			if (distanceSquared > 0)
			{
				Weight = Mathf.Min(CloseLightWeightOffset, (lightRange * lightRange) / distanceSquared);
			}
			else
			{
				Weight = CloseLightWeightOffset;
			}
			if(distanceSquared < (CloseDistance * CloseDistance))
			{
				Weight += CloseLightWeightOffset;
			}
			
			// Beyond the weather clip distance plus the light's range plus 10, the light gets zero
			// weight.
			float weatherDistance = Weather.ClipDistance + light.range + 10.0f;
			if (weatherDistance * weatherDistance < distanceSquared)
			{
				Weight = 0;
			}
		}
		
		public void Update()
		{
			// Fade
			var targetState = Showing? 1: 0;
			// Drops any velocity heading away from the target, so a reversed toggle starts fading
			// the new way at once.
			if (((fadeVelocity) * (targetState - fadeState)) <= 0)
			{
				fadeVelocity = 0;
			}
			fadeState = Mathf.SmoothDamp(fadeState, targetState, ref fadeVelocity, 2.0f);
			// SmoothDamp only approaches its target, so the level is snapped within 0.01 of 0 or
			// 1; that lets NeedsUpdate turn false.
			if (targetState == 0 && fadeState <= 0.01f)
			{
				fadeState = 0;
				fadeVelocity = 0;
			}
			else if (targetState == 1 && fadeState >= 0.99f)
			{
				fadeState = 1f;
				fadeVelocity = 0;
			}

			// Update light
			light.color = originalColor * fadeState;
			// Disables the light entirely once it has fully faded out.
			light.enabled = fadeState != 0;
		}
	}	
}
