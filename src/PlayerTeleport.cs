using UnityEngine;

public class PlayerTeleport : MonoBehaviour
{
	public Interpolator interpolator;

	private void Start()
	{
		interpolator.Stopped += _ => 
		{
			// When done
			if (interpolator.Value == 1)
			{
				// Go back to start and teleport
				interpolator.MoveTo(0);
				// Teleport happens after the reverse starts, without refreshing proximity checks
				// or culling.
				Player.Get().transform.position = transform.position;
			}
		};
	}
}
