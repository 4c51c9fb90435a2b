/*
 * Collects every Interpolator under this object in Awake so any script can fetch one by its object
 * name. Get returns null for names not found, and it needs Awake to have run first.
 */
using UnityEngine;
using System.Collections.Generic;

public class Settings : MonoBehaviour {
	private static Settings instance;

	private List<Interpolator> settings;

	private void Awake() {
		instance = this;
		settings = new List<Interpolator>();

		foreach (Interpolator interpolator in GetComponentsInChildren<Interpolator>()) {
			settings.Add(interpolator);
		}
	}

	public static Interpolator Get(string name) {
		foreach (Interpolator interpolator in instance.settings) {
			// When names repeat, the first match in hierarchy order wins.
			if (interpolator.name == name) {
				return interpolator;
			}
		}
		return null;
	}
}
