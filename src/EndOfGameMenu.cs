/*
 * Shows an end-of-game overlay when a shared interpolator reaches 1. It freezes Cursor, unlocks
 * the pointer and fades in; the continue button reverses this, and the exit button quits.
 * endOfGameMenuOn exposes the state to other code.
 */
using UnityEngine;

public class EndOfGameMenu : MonoBehaviour
{
	public static bool endOfGameMenuOn = false;
    private Interpolator opacity;
    private bool inMenu;

	public Interpolator triggerInterpolator;
	public Texture mouseCursor;
	public Texture background;
	public GUIStyle continueStyle;
	public GUIStyle exitStyle;

    void Start() {
        opacity = gameObject.AddComponent<Interpolator>();
        opacity.time = 0.3f;

		triggerInterpolator.ValueChanged += new Interpolator.InterpolationEventHandler(ValueChangedHandler);
    }

	private void ValueChangedHandler(Interpolator interpolator) {
		// inMenu stops a later change from calling ShowMenu again while the menu is already
		// showing.
		if (interpolator.Value == 1 && !inMenu) {
			ShowMenu();
		}
	}

    private void ShowMenu() {
        Cursor.SetFrozen(true);
        opacity.MoveTo(1);
        inMenu = true;

		endOfGameMenuOn = true;

		Screen.lockCursor = false;
    }

    private void HideMenu() {
		Screen.lockCursor = true;

        Cursor.SetFrozen(false);
        opacity.MoveTo(0);
        inMenu = false;

		endOfGameMenuOn = false;
    }

    void OnGUI() {
		// Drawing continues, and the buttons stay clickable, while opacity fades out after
		// HideMenu, until it reaches 0.
		if (opacity.Value > 0) {
			GUI.color = new Color(1, 1, 1, opacity.Value);
			MenuUtils.DrawCentered(background);
			if (MenuUtils.CenteredButton(continueStyle, MenuUtils.Center() + new Vector2(-180, 154))) {
				HideMenu();
			}
			if (MenuUtils.CenteredButton(exitStyle, MenuUtils.Center() + new Vector2(180, 154))) {
				Application.Quit();
			}

			if (inMenu) {
				Vector2 position = Event.current.mousePosition;
				// Cursor draws only while the pointer is locked, so the menu draws its own pointer
				// texture at the mouse.
				GUI.DrawTexture(new Rect(position.x, position.y, mouseCursor.width, mouseCursor.height), mouseCursor);
			}
		}
    }
}
