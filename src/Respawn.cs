/*
 * Respawns the player as soon as its interpolator targets 1. If no interpolator is assigned, it
 * builds one fed by a contact trigger for "Player". Gizmos draw its collider in translucent red.
 */
using UnityEngine;

public class Respawn : MonoBehaviour
{
	public Interpolator interpolator;
	
	private void Start()
	{
		if (interpolator == null)
		{
			interpolator = gameObject.AddComponent<Interpolator>();
			ContactTrigger contact = gameObject.AddComponent<ContactTrigger>();
			contact.activatedBy = "Player";
			contact.interpolators.Add(interpolator);
		}
		interpolator.TargetChanged += _ =>
		{
			if (interpolator.TargetValue == 1)
			{
				Player.Get().RespawnInstantly();
			}
		};
	}

	private void OnDrawGizmos()
	{
		Gizmos.color = new Color(1, 0, 0, 0.5f);
		GizmosUtility.DrawCollider(collider);
	}
}
