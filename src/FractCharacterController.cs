/*
 * Moves a CharacterController with its own gravity, damping, input smoothing and moving-platform
 * carry. Each FixedUpdate first applies the platform's motion since the last step; on a platform
 * change it instead folds the velocity difference into fallingVelocity. It turns the player by the
 * platform's yaw through Cursor.RotatePlayer, then integrates gravity and input and calls Move.
 * OnControllerColliderHit, raised during Move, sets Grounded and records the platform, which the
 * end of FixedUpdate adopts for the next step.
 */
using UnityEngine;

public class FractCharacterController : MonoBehaviour
{
	public float speed = 6.0f;
    public float runSpeed = 10.0f;
	public Vector3 gravity = new Vector3(0, -10.0f, 0);
    public float slopeAngle = 45.0f;
    private CharacterController characterController;
    private float timeInAir;
    private Vector3 fallingVelocity;
    private Vector3 inputVelocity;
    public Vector3 InputDirection { get; set; }
    public bool InputRun { get; set; }
    private Vector3 platformVelocity;
    private Vector3 platformLocalPoint;
    private bool platformChanged;
    private Transform lastHitPlatform;
    private Transform platform;
    private Matrix4x4 oldPlatformTransform;
    private Matrix4x4 newPlatformTransform;
    private float oldPlatformRotation;
    private float newPlatformRotation;
    public bool Grounded { get; private set; }
	public Vector3 TotalVelocity { get {
		return fallingVelocity + platformVelocity + inputVelocity;
	} }

    public Vector3 KineticVelocity {
        get {
            return fallingVelocity + platformVelocity;
        }
        set {
            // Stores the value minus the platform part, so reading it back returns the value that
            // was set.
            fallingVelocity = value - platformVelocity;
        }
    }

    public bool GravityEnabled {
        get {
            return _gravityEnabled;
        }
        set {
            _gravityEnabled = value;
            if (!_gravityEnabled) {
                fallingVelocity = Vector3.zero;
            }
        }
    }

    private bool _gravityEnabled = true;
    
	public float CapsuleHeight {
        get {
            // Length of the straight section between the end caps: height 2 and radius 0.5 give 1.
            return characterController.height - characterController.radius * 2;
        }
    }

    public float CapsuleRadius {
        get {
            return characterController.radius;
        }
    }

	void Awake () {
        this.characterController = GetComponent<CharacterController>();
        InputDirection = Vector3.zero;
        GravityEnabled = true;
	}
	
	void FixedUpdate () {
        bool wasGrounded = Grounded;
        Grounded = false;

        oldPlatformTransform = newPlatformTransform;
        if (platform != null) {
            newPlatformTransform = platform.localToWorldMatrix;
        }
        // The tracked point's world displacement between the platform's old and new matrices,
        // converted to a per-second velocity.
        Vector3 platformAffectedVelocity = CalculateTransformDisplacement(oldPlatformTransform, newPlatformTransform, platformLocalPoint) / Time.deltaTime;
        if (platformChanged) {
            // On a platform change, the velocity carried so far is kept as falling velocity
            // instead of being applied as a move.
            fallingVelocity += platformVelocity - platformAffectedVelocity;
        } else {
            // The net vertical command is vy − |vy| per second: 0 for a platform rising at 1, and
            // -4 for one sinking at 2. The up-then-down pair carries the character and then
            // presses it back onto the surface.
            Vector3 adjust = new Vector3(0, Mathf.Abs(platformAffectedVelocity.y), 0);
            characterController.Move((platformAffectedVelocity + adjust) * Time.deltaTime);
            characterController.Move(-adjust * 2 * Time.deltaTime);
        }
        platformVelocity = platformAffectedVelocity;
        oldPlatformRotation = newPlatformRotation;
        if (platform != null) {
            newPlatformRotation = platform.rotation.eulerAngles.y;
        }
        if (!platformChanged) {
            Cursor.RotatePlayer(newPlatformRotation - oldPlatformRotation);
        }
        platformChanged = false;
        Transform lastPlatform = this.platform;
        platform = null;

        if (GravityEnabled) {
            fallingVelocity += gravity * Time.deltaTime;
        }
        if (wasGrounded) {
            // Per-second retention: after one second, a grounded character keeps 10% of its
            // falling velocity and an airborne one keeps 70%.
            fallingVelocity *= Mathf.Pow(0.1f, Time.deltaTime);
        } else {
            fallingVelocity *= Mathf.Pow(0.7f, Time.deltaTime);
        }
        // At deltaTime 0.02, smoothing is about 0.76, so input velocity closes about 24% of the
        // gap to its target each step.
        float smoothing = Mathf.Pow(0.000001f, Time.deltaTime);
        float curSpeed = speed;
        if (InputRun) {
            // The run bonus fades with air time: full at 0 s, 75% at 0.25 s, and none from 0.5 s
            // on.
            float factor = Mathf.Clamp(1 - 4 * timeInAir * timeInAir, 0, 1);
            curSpeed += (runSpeed - speed) * factor;
        }
        inputVelocity = inputVelocity * smoothing + curSpeed * InputDirection * (1 - smoothing);
        Vector3 displacement = (fallingVelocity + inputVelocity) * Time.deltaTime;
        if (wasGrounded || Grounded) {
            // Grounded may already be true from the platform moves above. Pushing down by the step
            // offset or the horizontal step, whichever is larger, keeps the character on downward
            // slopes and steps.
            float stepOffset = Mathf.Max(characterController.stepOffset, new Vector3(displacement.x, 0, displacement.z).magnitude);
            displacement -= Vector3.up * stepOffset;
        }
        characterController.Move(displacement);
        if (Grounded) {
            timeInAir = 0;
        } else {
            timeInAir += Time.deltaTime;
        }

        // Adopts the platform recorded by the last ground hit. On a change, the new matrix is
        // taken now, so the next step's displacement is measured from here.
        platform = lastHitPlatform;
        if (platform != lastPlatform) {
            platformChanged = true;
            newPlatformTransform = platform == null ? Matrix4x4.identity : platform.localToWorldMatrix;
        }
        // Stores the position in platform space, or world space when there is no platform, for the
        // next step's displacement.
        platformLocalPoint = platform == null ? this.transform.position : platform.InverseTransformPoint(this.transform.position);
	}
    
    void OnControllerColliderHit(ControllerColliderHit hit) {
        // -hit.normal is passed in, so ground means a surface normal within slopeAngle of up;
        // landing removes the vertical part of the falling velocity.
        if (IsGroundedNormal(-hit.normal)) {
            fallingVelocity -= Vector3.Project(fallingVelocity, Vector3.up);
            lastHitPlatform = hit.transform;
            Grounded = true;
        } else if (Vector3.Dot(fallingVelocity, hit.normal) < 0) {
            // Against a steeper surface, motion into it is removed with a 0.1% overshoot, leaving
            // a small push away.
            fallingVelocity -= Vector3.Project(fallingVelocity, hit.normal) * 1.001f;
        }
    }

    private bool IsGroundedNormal(Vector3 normal) {
        // For slopeAngle 45, cos(45.1°) ≈ 0.706, so a hit counts as ground when its surface
        // normal's y exceeds about 0.706.
        return normal.y < -Mathf.Cos(Mathf.PI * 2 * (slopeAngle + 0.1f) / 360);
    }

	/// <summary>
	/// True if a capsule of this size, made 0.0001 thinner and placed at position, overlaps the
	/// Default or Synth Obstacle layers.
	/// </summary>
	private bool PlayerCheck(Vector3 position) {
        float height = CapsuleHeight;

		return Physics.CheckCapsule(
				position - Vector3.up * height/2,
				position + Vector3.up * height/2,
				CapsuleRadius - 0.0001f,
				(1 << LayerMask.NameToLayer("Default")) | (1 << LayerMask.NameToLayer("Synth Obstacle"))); 
	}

    private Vector3 CalculateTransformDisplacement(Matrix4x4 oldTransform, Matrix4x4 newTransform, Vector3 localPoint) {
        return newTransform.MultiplyPoint3x4(localPoint) - oldTransform.MultiplyPoint3x4(localPoint);
    }

    /// <summary>
    /// Turns an offset from the center into the outward capsule normal. Within the straight section
    /// y drops to 0; beyond it, y is measured from the nearer cap center, so a section of 1 and y
    /// 0.8 leave 0.3.
    /// </summary>
    private Vector3 CalculateCapsuleNormal(Vector3 offset) {
        float height = CapsuleHeight;

        if (Mathf.Abs(offset.y) <= height / 2) {
            offset.y = 0;
        } else {
            offset.y -= offset.y > 0 ? height / 2 : -height / 2;
        }

        return offset.normalized;
    }
}
