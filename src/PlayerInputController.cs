using UnityEngine;

public class PlayerInputController : MonoBehaviour
{
	const float APPROACH_SPEED = 0.3f;
	
	static Transform moveTarget;
	static float distance;

	private FractCharacterController characterController;

	// Sets the player to move to a Transform and stand a certain distance away
	public static void MoveTo(Transform standingTarget, float standingDistance)
	{
		if (standingDistance < 0)
		{
			// Negative distance is logged but still stored.
			Debug.LogError("negative standing distance is just bad");
		}
		moveTarget = standingTarget;
		distance = standingDistance;
	}

	// Sets the player back to full control
	public static void FreeMove()
	{
		moveTarget = null;
	}

	private void Awake()
	{
		characterController = GetComponent<FractCharacterController>();
		// Statics reset here so a target from a previous scene does not carry over.
		moveTarget = null;
		distance = 0;
	}
	
	private void Update()
	{
		if (moveTarget)
		{
			UpdateMoveTo();
		}
		else
		{
			UpdateFreeMove();
		}
	}
	
	// Produces the point in space that the player is headed for
	private Vector3 CalculateTarget()
	{
		Vector3  targetToPlayer = Vector3.zero;
		// With distance 0 the target is the transform itself; otherwise a point that far from it
		// on the player's side.
		if (distance > 0)
		{
			targetToPlayer = transform.position - moveTarget.position;
			if (targetToPlayer.sqrMagnitude == 0)
			{
				// Exactly on the target there is no direction, so the spot behind the player is
				// used to avoid normalizing zero.
				targetToPlayer = -transform.forward;
			}
			targetToPlayer = targetToPlayer.normalized * distance;
		}
		return moveTarget.position + targetToPlayer;
	}
	
	private void UpdateMoveTo()
	{
		Vector3 approach = CalculateTarget() - transform.position;
		approach.y = 0;
		// Beyond 0.3 units the approach is fixed at speed 0.3; within it the raw offset is used,
		// so speed eases to zero on arrival.
		if (approach.sqrMagnitude > 0.09f)
		{
			approach = approach.normalized * APPROACH_SPEED;
		}
		
		characterController.InputDirection = approach;
	}

	private Vector3 GetMovementInput()
	{
		// Get motion from controls
		Vector2 axes = InputManager.GetMovementAxes();
		Vector3 desiredMove = new Vector3(axes.x, 0, axes.y);
		
		// Normalize cardinal/diagonal speeds
		float magnitude = desiredMove.magnitude;
		if (magnitude > 0)
		{
			// Scaling the unit direction by the clamped squared magnitude makes keyboard diagonals
			// match cardinals, since 1.41 squared clamps to 1.
			desiredMove /= magnitude; 
		}
		magnitude = Mathf.Min(1, magnitude * magnitude);
		
		// Rotate to run towards where the camera is facing
		Quaternion cameraDirection = Quaternion.Euler(0, Camera.main.transform.rotation.eulerAngles.y, 0);
		return cameraDirection * desiredMove * magnitude;
	}
	
	private void UpdateFreeMove()
	{
		if (MenuManager.StackEmpty)
		{
			characterController.InputDirection = GetMovementInput();
		}
		else
		{
			characterController.InputDirection = Vector3.zero;
		}
		
		characterController.InputRun = InputManager.GetRun();
		if (Settings.Get("Autorun").TargetValue != 0)
		{
			characterController.InputRun = !characterController.InputRun;
		}
	}
}
