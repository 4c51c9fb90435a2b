using UnityEngine;
using System.Collections;

/// <summary>
/// Shows a message in a TextMesh on the HUD for showTime seconds; a newer message replaces it.
/// </summary>
public class NotificationDisplay : MonoBehaviour {
	public TextMesh textMesh;
	public float showTime = 3;

	static NotificationDisplay instance;

	void Awake () {
		instance = this;
	}

	/// <summary>
	/// The flag is ignored.
	/// </summary>
	public static void ShowNotification (string text, bool flag) {
		if (global::ShowNotification.Suppress || instance == null) {
			return;
		}
		instance.StopAllCoroutines ();
		instance.StartCoroutine (instance.Show (text));
	}

	IEnumerator Show (string text) {
		this.textMesh.text = text;
		yield return new WaitForSeconds (this.showTime);
		this.textMesh.text = "";
	}
}
