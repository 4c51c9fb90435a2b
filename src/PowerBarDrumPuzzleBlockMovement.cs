/*
 * Moves one block between its start position (t = 0) and blockHeight below it (t = 1), easing t
 * toward a target that its State chooses. A coroutine does the moving only while there is work to
 * do. SetState and the player entering restart it, and it stops itself once IsIdle holds. In
 * Mobile state the target follows the player's distance from the block's start position.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PowerBarDrumPuzzleBlockMovement : MonoBehaviour {
	public float blockHeight;

	public enum State {
		AlwaysDown = 0,
		Mobile = 1,
		AlwaysUp = 2
	}

	private State state = State.AlwaysDown;
	public void SetState (State newState) {
		state = newState;
		EnsureRunning ();
	}

	private bool inRange = false;
	private bool running = false;

	private Vector3 originalPosition;

	void Awake () {
		this.originalPosition = this.transform.position;
	}

	private void OnPlayerEnter () {
		this.inRange = true;

		EnsureRunning ();
	}

	private void OnPlayerExit () {
		this.inRange = false;
	}

	void EnsureRunning () {
		if (!this.running) {
			this.running = true;
			StartCoroutine (this.Run ());
		}
	}

	/// <summary>
	/// A Mobile block counts as idle only when it is fully up and the player is out of range, since
	/// a player in range could still change its target.
	/// </summary>
	bool IsIdle () {
		return (this.state == State.AlwaysDown && this.t == 1f)
			|| (this.state == State.AlwaysUp && this.t == 0f)
			|| (this.state == State.Mobile && this.t == 0f && !this.inRange);
	}

	float t;
	float velocity;
	IEnumerator Run () {
		Transform playerTransform = Player.Get().transform;
		while (true) {
			// compute target
			float target;
			if (this.state == State.AlwaysDown) {
				target = 1.0f;
			} else if (this.state == State.AlwaysUp) {
				target = 0.0f;
			} else {
				float distance = (playerTransform.position - originalPosition).magnitude;
				// Within 2 units the target is 1 (fully down), and it falls linearly to 0 at about
				// 5.03 units; at 3.5 units, for example, (3.5 - 2) * 0.33 = 0.495 gives a target
				// of 0.505.
				target = 1.0f - Mathf.Clamp01 ((distance - 2.0f) * 0.33f);
			}

			// smooth it, and clean up any floating-point precision concerns
			this.t = Mathf.SmoothDamp (this.t, target, ref this.velocity, 0.1f);
			// Snapping makes t exactly equal to the target, so the exact comparisons in IsIdle can
			// become true and the coroutine can end.
			if (Mathf.Abs(this.t - target) < 0.001) {
				this.t = target;
			}

			// put it at that place
			transform.position = originalPosition + new Vector3 (0, -this.t * this.blockHeight, 0);

			// see if we should be done

			if (IsIdle ()) {
				break;
			}
			yield return null;
		}

		this.running = false;
	}
}
