/*
 * Shows the app version string in the assigned text mesh at start.
 */
using UnityEngine;

public class VersionLabel : MonoBehaviour {
	public TextMesh textMesh;
	
	void Start() {
		textMesh.text = Version.VersionString;
	}
}
