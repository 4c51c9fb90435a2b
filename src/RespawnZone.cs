/*
 * Sets the player's respawn point when its interpolator targets 1. If none is assigned, it builds
 * one fed by a "PlayerGrounded" contact trigger.
 */
using UnityEngine;

public class RespawnZone : MonoBehaviour
{
	public Transform respawnPoint;
	public Interpolator interpolator;

	private void OnDrawGizmos()
	{
		Gizmos.color = new Color(0, 1, 0, 0.5f);
		foreach (var collider in GetComponentsInChildren<Collider>())
		{
			GizmosUtility.DrawCollider(collider);
		}
	}

	private void Start()
	{
		// A respawn point must be assigned before Start runs.
		Assert.NonNull(respawnPoint, "A respawn point needs to be set");

		if (interpolator == null)
		{
			interpolator = gameObject.AddComponent<Interpolator>();
			ContactTrigger contact = gameObject.AddComponent<ContactTrigger>();
			contact.activatedBy = "PlayerGrounded";
			contact.interpolators.Add(interpolator);
		}
		interpolator.TargetChanged += _ =>
		{
			if (interpolator.TargetValue == 1)
			{
				Player.Get().SetRespawnPoint(respawnPoint);
			}
		};
	}
}
