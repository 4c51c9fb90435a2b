/*
 * Draws a toast texture near the bottom-left corner, fading it in after three seconds, holding it
 * for five, fading it out, then removing its interpolator and itself.
 */
using System.Collections;
using UnityEngine;

public class NotificationToast : MonoBehaviour
{
    private const float margin = 20;
	public Texture2D toast;
    private Interpolator alpha;

	private void Start() { StartCoroutine(Run()); }

	private IEnumerator Run()
    {
        alpha = gameObject.AddComponent<Interpolator>();
        alpha.time = 1;

        yield return new WaitForSeconds(3);
        alpha.MoveTo(1);
        while (alpha.Value != alpha.TargetValue) { yield return null; }

        yield return new WaitForSeconds(5);
        alpha.MoveTo(0);
        while (alpha.Value != alpha.TargetValue) { yield return null; }

        Destroy(alpha);
		Destroy(this);
    }

	private void OnGUI()
	{
        GUI.color = new Color(1, 1, 1, alpha.Value);
		// A 100-pixel-tall toast on a 720-pixel screen gets its top at y 600, 20 pixels above the
		// bottom.
		Rect rect = new Rect(margin, Screen.height - toast.height - margin, toast.width, toast.height);
		GUI.DrawTexture(rect, toast);
	}
}
