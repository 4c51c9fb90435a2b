/*
 * Shows a countdown in whole seconds and pops a menu when it reaches zero. It stops early if that
 * menu starts closing first.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MenuTimeout : MonoBehaviour {
	public int timeout = 15;
	public Menu menuToClose;
	public TextMesh numberTextMesh;

	private bool countingDown = false;

	private void Start() {
		menuToClose.showingInterpolator.TargetChanged += (Interpolator a) => {
			if (menuToClose.showingInterpolator.TargetValue == 0f) {
				countingDown = false;
			}
		};
	}

	public void StartCountdown() {
		StartCoroutine(Countdown());
	}

	private IEnumerator Countdown() {
		countingDown = true;
		float countdown = timeout;
		float oldCountdown = -1f;
		while (countdown > 0f) {
			// The text updates only when the whole-second part changes: 15.0 shows 15, and the
			// display changes to 14 once the value drops below 15.
			if ((int)countdown != (int)oldCountdown) {
				numberTextMesh.text = ((int)countdown).ToString();
			}
			yield return null;
			// Checked after each frame, so closing the menu ends the coroutine before it can pop
			// anything.
			if (!countingDown) {
				yield break;
			}
			oldCountdown = countdown;
			countdown -= Time.deltaTime;
		}

		MenuManager.PopMenu(menuToClose);
		countingDown = false;
	}
}
