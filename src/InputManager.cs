/*
 * Gives the rest of the game static access to player input, and every query returns false or zero
 * while InputActive is off. Button queries read named Unity input bindings directly. Cursor and
 * movement queries blend gamepad sticks with mouse or keyboard axes. The focus event and typing
 * mode go through the component that Awake stored.
 */
using UnityEngine;

/// <summary>
/// Manages the PlayerController script's input for easy customization and global input access.
/// </summary>
public class InputManager : MonoBehaviour
{
	private static InputManager instance;

	public static event System.Action FocusCleared
	{
		add
		{
			// Subscribing needs a stored instance, because there is no null check here as there is
			// in remove.
			instance.focusCleared += value;
		}
		remove
		{
			if (instance != null)
			{
				instance.focusCleared -= value;
			}
		}
	}
	private event System.Action focusCleared;

	public static bool InputActive { get; set; }

	/// <summary>
	/// Runs before any static member is used, so input starts enabled even before an InputManager
	/// wakes.
	/// </summary>
	static InputManager()
	{
		InputActive = true;
	}

	public static void ClearFocus()
	{
		if (instance != null && instance.focusCleared != null)
		{
			instance.focusCleared.Invoke();
		}
	}

	private bool inTypingMode;
	public static bool InTypingMode
	{
		get
		{
			return instance.inTypingMode;
		}
		set
		{
			if (value != instance.inTypingMode)
			{
				instance.inTypingMode = value;
				// Clears held axes and buttons only when typing mode actually flips, so keys held
				// at the switch don't carry over.
				Input.ResetInputAxes();
			}
		}
	}

	public static bool GetButton()
	{
		if (!InputActive)
		{
			return false;
		}
		
		return Input.GetButton("Interact");
	}
	
	public static bool GetButtonDown()
	{
		if (!InputActive)
		{
			return false;
		}
		
		return Input.GetButtonDown("Interact");
	}
	
	public static bool GetButtonUp()
	{
		if (!InputActive)
		{
			return false;
		}
		
		return Input.GetButtonUp("Interact");
	}
	
	public static bool GetAlternateButton()
	{
		if (!InputActive)
		{
			return false;
		}
		
		// The "Hud Key" binding is ignored while typing, so a typed letter can't trigger it; "Hud"
		// always counts.
		return Input.GetButton("Hud") || (!InTypingMode && Input.GetButton("Hud Key"));
	}

	public static bool GetAlternateButtonDown()
	{
		if (!InputActive)
		{
			return false;
		}
		
		return Input.GetButtonDown("Hud") || (!InTypingMode && Input.GetButtonDown("Hud Key"));
	}

	public static bool GetAlternateButtonUp()
	{
		if (!InputActive)
		{
			return false;
		}
		
		return Input.GetButtonUp("Hud") || (!InTypingMode && Input.GetButtonUp("Hud Key"));
	}

	public static bool GetRun()
	{
		if (!InputActive)
		{
			return false;
		}
		
		return Input.GetButton("Run") || Input.GetAxisRaw("Run Gamepad Axis") != 0;
	}
	
	public static bool GetMenuButtonDown()
	{
		if (!InputActive)
		{
			return false;
		}
		// The back-quote key opens the menu only when running in the editor.
		return Input.GetButtonDown("Menu") || (Application.isEditor && Input.GetKeyDown(KeyCode.BackQuote)) || Input.GetButtonDown("Menu Gamepad");
	}
	
	public static Vector2 GetCursorAxes(bool isCursor, bool isPrecise = false)
	{
		if (!InputActive)
		{
			return Vector2.zero;
		}
		
		// Maps the sensitivity setting exponentially: 0 gives 0.5, 0.5 gives 1 and 1 gives 2.
		float sensitivityMultiplier = 0.5f * Mathf.Pow(4f, Settings.Get("MouseSensitivity").Value);
		
		// The gamepad stick's input
		Vector2 gamepadDelta = new Vector2(Input.GetAxisRaw("Mouse X Gamepad"), Input.GetAxisRaw("Mouse Y Gamepad"));
		
		float gamepadMagnitude = gamepadDelta.magnitude;
		// Scaling by magnitude gives a squared response, and cursor mode scales again for a cubic
		// one. For example, a stick at 0.5 gives 0.25 × 700 = 175 per second for looking, or 0.125
		// × 1.5 × screen height for the cursor.
		gamepadDelta *= gamepadMagnitude;
		
		if (isCursor)
		{
			gamepadDelta *= gamepadMagnitude;
			gamepadDelta *= Screen.height * 1.5f;
		}
		else
		{
			gamepadDelta *= 700f;
		}
		
		if (isPrecise)
		{
			gamepadDelta /= 3.0f;
		}
		
		// Turns the per-second rate into this frame's movement.
		gamepadDelta *= Time.deltaTime;
		
		Vector2 mouseDelta = Vector2.zero;
		if (Screen.lockCursor)
		{
			mouseDelta = sensitivityMultiplier * new Vector2(Input.GetAxisRaw("Mouse X"), Input.GetAxisRaw("Mouse Y"));
		}
		
		return mouseDelta + gamepadDelta;
	}
	
	public static Vector2 GetMovementAxes()
	{
		if (InTypingMode || !InputActive)
		{
			return Vector2.zero;
		}
		
		Vector2 stickAxes = new Vector2(Input.GetAxisRaw("Horizontal Gamepad"), Input.GetAxisRaw("Vertical Gamepad"));
		
		// Same squared curve as the look stick, so half deflection gives 0.25; keyboard axes are
		// added unscaled.
		stickAxes *= stickAxes.magnitude;
		
		return stickAxes + new Vector2(Input.GetAxisRaw("Horizontal"), Input.GetAxisRaw("Vertical"));
	}
	
	private void Awake()
	{
		instance = this;
	}
}
