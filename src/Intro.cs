/*
 * Plays an opening camera move. Input stays off until the intro has run once. DoIntro pins the
 * player to a follow transform on every fixed update while an interpolator runs to 1. Reaching 1
 * restores the cursor and input and sets AlreadyShown.
 */
using UnityEngine;

public class Intro : MonoBehaviour
{
	public Interpolator followInterpolator;
	public Transform followTransform;
	public Transform followLookTransform;

	public static Intro Instance { get; private set; }
	public static bool AlreadyShown { get; private set; }
	
	public static void ResetIntro()
	{
		AlreadyShown = false;
	}

	public bool Animating { get; private set; }

	private void Awake()
	{
		Instance = this;

		if (!AlreadyShown)
		{
			InputManager.InputActive = false;
		}
		
		followInterpolator.Stopped += interpolator => 
		{
			// Only acts on a finished forward run; stops elsewhere, or outside DoIntro, do
			// nothing.
			if (followInterpolator.Value == 1 && Animating)
			{
				UpdatePosition();
				Animating = false;
				SceneManager.Instance.FixedUpdateMain -= UpdatePosition;
				Cursor.SetCursorMode(Cursor.CursorMode.Fixed);
				Cursor.FreeLook();
				InputManager.InputActive = true;
				Player.RefreshAfterMovement();
				AlreadyShown = true;
			}
		};
	}

	public void DoIntro()
	{
		Hud.IsActive = false;
		Animating = true;
		followInterpolator.MoveTo(1f);
		
		Cursor.SetCursorMode(Cursor.CursorMode.Hidden);
		Cursor.LookAtInstantly(followLookTransform);
		
		SceneManager.Instance.FixedUpdateMain += UpdatePosition;
		UpdatePosition();
	}

	private void UpdatePosition()
	{
		
		// In debug mode, skips most of the move by jumping to 0.95.
		if (DebugMode.IsOn() && followInterpolator.Value < 0.9f)
		{
			followInterpolator.WarpTo(0.95f);
			followInterpolator.MoveTo(1f);
		}
		
		Player.Get().transform.position = followTransform.position;
	}
}
