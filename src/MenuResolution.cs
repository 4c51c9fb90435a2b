/*
 * Lets the player pick a screen resolution and windowed mode with a slider, a toggle and an apply
 * button. Start builds the resolution list once, either from a fixed set in the editor or from the
 * distinct player resolutions within size and aspect-ratio limits, and gives the slider one step
 * per entry. Applying a change that involves fullscreen saves the current mode and opens a
 * confirmation menu with a countdown. If that menu closes without confirmation, the saved mode is
 * restored. Opening the menu re-syncs the controls to the actual screen.
 */
using UnityEngine;
using System.Collections.Generic;

public class MenuResolution : MonoBehaviour {
	public MenuWidgetSpawner sliderWidget;
	public MenuWidgetSpawner windowedWidget;
	public MenuWidgetSpawner applyWidget;
	public TextMesh resolutionText;
	public Menu thisMenu;
	public Menu confirmationMenu;

	/// <summary>
	/// Slider step i selects resolutions[i].
	/// </summary>
	private List<Vector2> resolutions;
	private Vector2 oldResolution;
	private bool oldFullScreen;
	/// <summary>
	/// False only while a confirmation is pending.
	/// </summary>
	private bool confirmed = true;

	private void RefreshDisplay() {
		Vector2 currentResolution = new Vector2(Screen.width, Screen.height);
		// If the current size is not in the list, the slider stays where it was, but the label
		// still shows the real size.
		int index = resolutions.IndexOf(currentResolution);
		if (index >= 0) {
			sliderWidget.Interpolator.MoveTo(index);
		}
		resolutionText.text = Screen.width + "x" + Screen.height;
		// A toggle value of 0 means fullscreen and 1 means windowed.
		windowedWidget.Interpolator.MoveTo(Screen.fullScreen ? 0 : 1);
	}

	private void Start() {
		resolutions = new List<Vector2>();

		if (Application.isEditor) {
			// synthesize some fake resolutions when running in the editor
			print("synthesizing resolutions");
			resolutions.Add(new Vector2(1024, 768));
			resolutions.Add(new Vector2(1280, 800));
			resolutions.Add(new Vector2(1280, 1024));
			resolutions.Add(new Vector2(1360, 768));
			resolutions.Add(new Vector2(1366, 768));
			resolutions.Add(new Vector2(1440, 900));
			resolutions.Add(new Vector2(1600, 900));
			resolutions.Add(new Vector2(1680, 1050));
			resolutions.Add(new Vector2(1920, 1080));
			resolutions.Add(new Vector2(1920, 1200));
			resolutions.Add(new Vector2(2880, 1800));
		}
		else {
			// get our resolutions from unity
			foreach (Resolution resolution in Screen.resolutions) {
				Vector2 r = new Vector2(resolution.width, resolution.height);
				float ratio = (float)resolution.width / resolution.height;
				const float maxRatio = 1.7787037f;
				const float minRatio = 1.2487805f;
				// Keeps each size once, with width at least 1024, height at least 720, and aspect
				// ratio strictly between the two constants.
				if (!resolutions.Contains(r) && resolution.width >= 1024 && resolution.height >= 720 && ratio > minRatio && ratio < maxRatio) {
					resolutions.Add(r);
				}
			}
		}

		foreach (var resolution in resolutions) {
			print("resolution: " + resolution);
		}

		// set up the slider
		XYPadInterpolation pad = GetComponentInChildren<XYPadInterpolation>();
		pad.YSteps = resolutions.Count;

		// init the display
		RefreshDisplay();

		// hook up events
		sliderWidget.Interpolator.TargetChanged += (Interpolator _) => {
			// The label previews the slider's pick before it is applied; the cast truncates the
			// target.
			int target = (int)(sliderWidget.Interpolator.TargetValue);
			resolutionText.text = resolutions[target].x + "x" + resolutions[target].y;
		};

		confirmationMenu.showingInterpolator.TargetChanged += (_) => {
			// Reverts only when the confirmation closes while still unconfirmed.
			if (confirmationMenu.showingInterpolator.TargetValue == 0f && confirmed == false) {
				// True when the revert leaves fullscreen for a window, in which case the cursor
				// call gets false.
				bool comingFromFullscreen = !oldFullScreen && Screen.fullScreen;
				Screen.SetResolution((int)oldResolution.x, (int)oldResolution.y, oldFullScreen);
				Cursor.LockCursorDelayed(!comingFromFullscreen);
				RefreshDisplay();
			}
		};

		thisMenu.showingInterpolator.TargetChanged += (_) => {
			if (thisMenu.showingInterpolator.TargetValue == 1f) {
				RefreshDisplay();
			}
		};

		confirmationMenu.GetComponentInChildren<MenuButtonConfirm>().Confirmed += () => {
			confirmed = true;
		};

		applyWidget.Interpolator.Stopped += (_) => {
			// A value of 1 means the apply press has finished; it is reset to 0 right away.
			if (applyWidget.Interpolator.Value == 1f) {
				applyWidget.Interpolator.MoveTo(0f);
				// Only change resolution if it's different from before
				int target = (int)(sliderWidget.Interpolator.TargetValue);
				// Skips the change when both size and mode already match.
				if (resolutions[target].x != Screen.width ||
				    resolutions[target].y != Screen.height ||
				    (windowedWidget.Interpolator.TargetValue == 0f) != Screen.fullScreen) {
					// A confirmation is needed when either the new or the current mode is
					// fullscreen, so a window-to-window change applies without one. Example:
					// switching from windowed to fullscreen 1920x1080 asks for confirmation.
					if (windowedWidget.Interpolator.TargetValue == 0f || Screen.fullScreen) {
						// Only show confirmation menu if we are switching to fullscreen, or from fullscreen to not fullscreen
						oldResolution = new Vector2(Screen.width, Screen.height);
						oldFullScreen = Screen.fullScreen;
						// Set before the push so the close handler sees a pending confirmation.
						confirmed = false;
						confirmationMenu.GetComponentInChildren<MenuTimeout>().StartCountdown();
						MenuManager.PushMenu(confirmationMenu);
					}
					bool comingFromFullscreen = windowedWidget.Interpolator.TargetValue != 0f && Screen.fullScreen;
					Screen.SetResolution((int)resolutions[target].x, (int)resolutions[target].y, windowedWidget.Interpolator.TargetValue == 0f);
					Cursor.LockCursorDelayed(!comingFromFullscreen);
				}
			}
		};
	}
}
