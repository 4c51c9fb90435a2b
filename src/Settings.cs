using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Registry of setting interpolators found under this object, looked up by GameObject name.
/// </summary>
public class Settings : MonoBehaviour {
	private static Settings instance;

	private List<Interpolator> settings;

	private void Awake() {
		instance = this;
		settings = new List<Interpolator>();

		foreach (Interpolator a in GetComponentsInChildren<Interpolator>()) {
			settings.Add(a);
		}
	}

	public static Interpolator Get(string name) {
		foreach (Interpolator a in instance.settings) {
			// First match wins; duplicate names shadow later entries.
			if (a.name == name) {
				return a;
			}
		}
		return null;
	}
}
