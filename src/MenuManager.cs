/*
 * Keeps a static stack of open menus in which only the top menu is shown. Pushing hides the
 * previous top menu and, after a 0.25 s delay counted in LateUpdate, shows the new one; popping
 * hides the top menu and shows the one beneath after the same delay. The HUD is forced active
 * while any menu is open, and its earlier state is restored when the stack empties. A locked top
 * menu cannot be popped. Awake must run before any push, since it creates the stack.
 */
using UnityEngine;
using System.Collections.Generic;

public class MenuManager : MonoBehaviour {
	private const float menuDelay = 0.25f;
	private static List<Menu> menuStack = null;
	private static bool wasHudActive = false;
	/// <summary>
	/// Seconds left until the top menu is shown; -1 means no show is pending.
	/// </summary>
	private static float menuOpenCountdown = -1f;

	public Menu defaultMenu;

	public static bool StackEmpty {
		get { return menuStack == null || menuStack.Count == 0; }
	}

	public static void PushMenu(Menu menu) {
		Assert.NonNull(menu);

		if (StackEmpty) {
			wasHudActive = Hud.IsActive;
			Hud.IsActive = true;
			// The first menu opens on the next LateUpdate, with no delay.
			menuOpenCountdown = 0f;
		}
		else {
			menuStack[menuStack.Count - 1].showingInterpolator.MoveTo(0f);

			// Note: This only matters if menus aren't locked. If the previous menu was locked, that means the new menu cannot
			// be dismissed, and therefore doesn't need to wait a while in order to open.
			menuOpenCountdown = menuDelay;
		}

		menuStack.Add(menu);
	}

	public static void PopMenu() {
		// A locked top menu blocks every pop, including those from the menu button and from the
		// HUD handler.
		if (menuStack.Count == 0 || menuStack[menuStack.Count - 1].Locked) {
			return;
		}

		menuStack[menuStack.Count - 1].showingInterpolator.MoveTo(0f);
		menuStack.RemoveAt(menuStack.Count - 1);

		if (StackEmpty) {
			Hud.IsActive = wasHudActive;
		}
		else {
			menuOpenCountdown = menuDelay;
		}
	}

	public static void PopMenu(Menu menuToPop) {
		// Pops only when the given menu is on top; otherwise it does nothing.
		if (menuStack.Count > 0 && menuStack[menuStack.Count - 1] == menuToPop) {
			PopMenu();
		}
	}

	public static bool AnythingLocked {
		get {
			foreach (Menu menu in menuStack) {
				if (menu.Locked) {
					return true;
				}
			}
			return false;
		}
	}

	public bool MenuButtonDown() {
		return InputManager.GetMenuButtonDown();
	}

	private void Awake() {
		menuStack = new List<Menu>();
		wasHudActive = false;
	}

	private void Start() {
		Hud.Instance.ActivationChanged += (Hud _) => {
			if (!Hud.IsActive) {
				// Cleared so that closing the last menu leaves the HUD inactive instead of
				// restoring its earlier state.
				wasHudActive = false;
				while (!StackEmpty && !AnythingLocked) {
					PopMenu();
				}
			}
		};
	}

	private void LateUpdate() {
		// check for events before updating displays
		if (MenuButtonDown() && StackEmpty && defaultMenu != null) {
			PushMenu(defaultMenu);
		}
		else if (MenuButtonDown() && !StackEmpty) {
			PopMenu();
		}

		// The countdown drops by the frame time, and when it crosses zero the current top menu is
		// shown once and the countdown resets to -1.
		if (menuOpenCountdown >= 0f) {
			menuOpenCountdown -= Time.deltaTime;
			if (menuOpenCountdown <= 0f) {
				menuOpenCountdown = -1f;
				if (!StackEmpty) {
					menuStack[menuStack.Count - 1].showingInterpolator.MoveTo(1f);
				}
			}
		}
	}
}
