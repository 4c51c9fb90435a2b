using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Player : MonoBehaviour
{
	private Transform cameraTransform;
	private Transform respawnPoint;
	private Transform overrideRespawnPoint;
	
	public Interpolator deathInterpolator;
	public List<Interpolator> jumpInterpolators;
	public List<Interpolator> groundedInterpolators;
	public FractCharacterController characterController;

	public const float MaxSpeed = 82.0f;

	#region Retrieving
	// This code implements a singleton pattern, ensuring that Player.Get() retrieves the same instance at all times, 
	// even though this script is on dynamically instantiated gameobjects.
	private static Player instance;
	/// <summary>
	/// Logs rather than throws when absent; callers get null and must tolerate it.
	/// </summary>
	public static Player Get()
	{
		if (instance == null)
		{
			Debug.LogError("no Player in this scene");
		}
		return instance;
	}
	#endregion
	
	#region Distance check boolens
	/// <summary>
	/// Determines whether the player is within range of a given position.
	/// </summary>
	/// <returns><c>true</c> if the player is within range; otherwise, <c>false</c>.</returns>
	/// <param name="point">Point to check.</param>
	/// <param name="range">Range considered acceptable.</param>
	public static bool IsInRangeOf(Vector3 point, float range)
	{
		// Compares squared distances to avoid a square root; the range is inclusive.
		return (Player.Get().transform.position - point).sqrMagnitude <= range * range;
	}
	
	/// <summary>
	/// Determines whether the player is within range of a given component.
	/// </summary>
	/// <returns><c>true</c> if the player is within range; otherwise, <c>false</c>.</returns>
	/// <param name="component">Component to check.</param>
	/// <param name="range">Range considered acceptable.</param>
	public static bool IsInRangeOf(Component component, float range)
	{
		return IsInRangeOf(component.transform.position, range);
	}
	
	/// <summary>
	/// Determines whether the player is within range of a given GameObject.
	/// </summary>
	/// <returns><c>true</c> if the player is within range; otherwise, <c>false</c>.</returns>
	/// <param name="gameObject">GameObject to check.</param>
	/// <param name="range">Range considered acceptable.</param>
	public static bool IsInRangeOf(GameObject gameObject, float range)
	{
		return IsInRangeOf(gameObject.transform.position, range);
	}
	#endregion
	
	#region Position manipulation
	// Call this function to set the player to their starting position for the scene
	private void InitializePositionTo(Vector3 position, Quaternion rotation)
	{
		Player.Get().transform.position = position;
		Player.Get().transform.rotation = rotation;
		RefreshAfterMovement();
		// Marks the spawn as done; the intro path sets this flag directly instead.
		Player.Get().IsPlayerPositionInitialized = true;
	}
	
	// Call this function to immediately place the player in a different place
	// If it is at all important that this happens instantly,
	// the character controller component may need to be disabled and the rigidbody explicitly set
	private void TeleportTo(Vector3 position, Quaternion rotation)
	{
		Player.Get().transform.position = position;
		Player.Get().transform.rotation = rotation;
		// Refresh runs one frame later, after the moved transform has taken effect.
		Player.Get().StartCoroutine(RefreshAfterMovementDelayed());
	}
	
	// Call this function after moving the player without calling teleport
	// Must be called every time the player is moved if the dynamic culling is used
	public static void RefreshAfterMovement()
	{
		CameraInRangeInterpolator.RefreshAll();
		PlayerProximityCheck.RefreshAll();
	}
	
	private static IEnumerator RefreshAfterMovementDelayed()
	{
		yield return null;
		RefreshAfterMovement();
	}
	#endregion
	
	#region Death
	/// <summary>
	/// If the player is not dying, this returns 1,
	/// else it returns 1-(death progress)^4
	/// </summary>
	public static float GetFadeAmount()
	{
		float state = Get().deathInterpolator.Value;
		// Quartic curve keeps the fade near 1 for most of the death; at progress 0.5 it is 0.9375.
		return 1 - state * state * state * state;
	}

	/// <summary>
	/// Sets the level-specific respawn point (ignored while the player is dying).
	/// </summary>
	public void SetRespawnPoint(Transform newRespawnPoint)
	{
		// A nonzero target means a death is in progress, so zone changes during it cannot move the
		// respawn.
		if (deathInterpolator.TargetValue == 0)
		{
			respawnPoint = newRespawnPoint;
		}
	}

	public void RespawnInstantly()
	{
		deathInterpolator.WarpTo(1);
	}

	public void ReturnToHome()
	{
		if (PlayerHome.ActiveHome != null)
		{
			// A one-shot override consumed by the next respawn; with no home the normal respawn
			// point is used.
			overrideRespawnPoint = PlayerHome.ActiveHome.transform;
		}
		RespawnInstantly();
	}
	#endregion

	public bool IsPlayerPositionInitialized { get; private set; }

	private void Awake()
	{
		instance = this;
	}
	
	private void Start()
	{
		cameraTransform = transform.Find("Camera");
		// Subscribed in Start, so deaths only resolve after Start has run.
		deathInterpolator.Stopped += DeathStopped;

		EffectsManager.Get().FadeInterpolator.MoveTo(0);
		// Positioning waits for scene initialization so saved state, including ActiveHome, has
		// been loaded.
		SceneManager.Instance.InitializationDone += () =>
		{
			if (Intro.Instance != null && !Intro.AlreadyShown)
			{
				Intro.Instance.DoIntro();
				CameraInRangeInterpolator.RefreshAll();
				PlayerProximityCheck.RefreshAll();
				IsPlayerPositionInitialized = true;
			}
			else
			{
				Transform spawnPoint;
				if (PlayerHome.ActiveHome != null)
				{
					spawnPoint = PlayerHome.ActiveHome.transform;
				}
				else
				{
					// Without a saved home the player stays at the position placed in the scene.
					spawnPoint = transform;
				}
				InitializePositionTo(spawnPoint.position, spawnPoint.rotation);
			}
		};
	}

	private void DeathStopped(Interpolator interpolator)
	{
		if(interpolator.Value == 1)
		{
			// An override from ReturnToHome wins and is cleared so later deaths use the zone
			// respawn again.
			Transform respawn = this.respawnPoint;
			if (overrideRespawnPoint != null)
			{
				respawn = overrideRespawnPoint;
				overrideRespawnPoint = null;
			}
			// With no respawn point the death still reverses, leaving the player where they died.
			if (respawn != null)
			{
				TeleportTo(respawn.position, respawn.rotation);
				Cursor.ResetToHorizontal();
				characterController.KineticVelocity = Vector3.zero;
				Hud.IsActive = false;
				Input.ResetInputAxes();
			}
			// Reversing the interpolator fades the death effect back out; reaching 0 clears the
			// white fade.
			interpolator.MoveTo(0);
		}
		else if (interpolator.Value == 0)
		{
			EffectsManager.Get().WhiteInterpolator.WarpTo(0);
		}
	}
	
	private void Update()
	{
		// Screenshot
		if (Input.GetKeyDown(KeyCode.F12))
		{
			string screenshotFolder = System.IO.Path.Combine(GameState.SavePath, "Screenshots");
			System.IO.Directory.CreateDirectory(screenshotFolder);
			
			// UTC timestamp plus rounded camera position keeps names unique and sortable; a second
			// shot in the same second at the same spot overwrites.
			string screenshotTime = System.DateTime.UtcNow.ToString("yyyyMMdd_HHmmss");
			Vector3 cameraPosition = cameraTransform.position;
			string screenshotPosition = "x" + Mathf.RoundToInt(cameraPosition.x) + "y" + Mathf.RoundToInt(cameraPosition.y) + "z" + Mathf.RoundToInt(cameraPosition.z);
			
			string screenshotName = System.IO.Path.Combine(screenshotFolder, "Screenshot_" + screenshotTime + "_" + screenshotPosition + ".png");
			print(screenshotName);
			Application.CaptureScreenshot(screenshotName, 1);
			NotificationDisplay.ShowNotification("SCREENSHOT TAKEN", false);
		}
		
		// White fade
		if (deathInterpolator.Value > 0)
		{
			// White overlay rises with the square of death progress, at most 0.6 when fully dead.
			EffectsManager.Get().WhiteInterpolator.WarpTo(Mathf.Pow(deathInterpolator.Value, 2) * 0.6f);
		}
	}

	private void FixedUpdate()
	{
		foreach (var interpolator in jumpInterpolators)
		{
			interpolator.MoveTo(characterController.Grounded ? 0 : 1);
		}
		foreach (var interpolator in groundedInterpolators)
		{
			interpolator.MoveTo(characterController.Grounded ? 1 : 0);
		}

		// Debug flying
		if (DebugMode.IsFlying())
		{
			characterController.KineticVelocity = Vector3.zero;
			// Debug flying moves along the camera at 100 units per second, bypassing kinetic
			// velocity.
			transform.position += cameraTransform.forward * 100 * Time.deltaTime;
		}
	}
	
	private void OnDestroy()
	{
		instance = null;
	}
	
	private void OnDrawGizmos()
	{
		if (respawnPoint != null)
		{
			Gizmos.DrawLine(transform.position, respawnPoint.position);
		}
	}
}
