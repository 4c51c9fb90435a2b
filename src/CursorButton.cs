/*
 * Turns cursor enter, exit, down and up messages into button behaviour: a press counts only if
 * released while the cursor is still over the button, then either calls the activation handler or
 * flips the toggle state. The down flag lets leaving and re-entering during a press replay the up
 * and down animations.
 */
using UnityEngine;

public class CursorButton : MonoBehaviour
{
	public enum Type { OneShot, Toggle };
	public delegate void ActivationHandler();
	public delegate void ToggleHandler(bool toggleState);

	public Type type;
	public ActivationHandler activationHandler;
	public ToggleHandler toggleHandler;
	private bool down;
	private bool over;
	private bool toggleState;

	public bool GetToggleState()
	{
		if(type != Type.Toggle)
		{
			Debug.LogError("no toggle state on non-toggle button");
		}
		return toggleState;
	}

	public void SetToggleState(bool newToggleState)
	{
		if(type != Type.Toggle)
		{
			Debug.LogError("no toggle state on non-toggle button");
		}

		// The handler and animation run only on a real change, so setting the current value again
		// does nothing.
		if(newToggleState != toggleState)
		{
			toggleState = newToggleState;
			if(toggleHandler != null)
			{
				toggleHandler(newToggleState);
			}
            PlayAnimation("ButtonToggle" + (toggleState ? "On" : "Off"));
		}
	}

	private void PlayAnimation(string anim)
	{
		if(animation[anim])
		{
			animation.Play(anim);
		}
		else
		{
			Debug.LogWarning("Missing animation: \"" + anim + "\"");
		}
	}

	private void Start()
	{
		// Layer 1 keeps these animations from stopping, or being stopped by, the down and up
		// animations on the base layer.
		if(animation["ButtonActivate"]) { animation["ButtonActivate"].layer = 1; }
		if(animation["ButtonToggleOn"]) { animation["ButtonToggleOn"].layer = 1; }
		if(animation["ButtonToggleOff"]) { animation["ButtonToggleOff"].layer = 1; }
	}

	private void OnCursorEnter()
	{
		Cursor.SetHoverType(Cursor.HoverType.Button);
		over = true;
		if(down) { PlayAnimation("ButtonDown"); }
	}

	private void OnCursorExit()
	{
		Cursor.SetHoverType(Cursor.HoverType.Normal);
		over = false;
		if(down) { PlayAnimation("ButtonUp"); }
	}

	private void OnCursorDown()
	{
		down = true;
		PlayAnimation("ButtonDown");
	}

	private void OnCursorUp()
	{
		if(over)
		{
			if(type == Type.Toggle)
			{
				SetToggleState(!toggleState);
			}
			else if(type == Type.OneShot)
			{
				if(activationHandler != null)
				{
					activationHandler();
				}
				PlayAnimation("ButtonActivate");
			}
			
			PlayAnimation("ButtonUp");
		}
		down = false;
	}
}
