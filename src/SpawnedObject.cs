/*
 * Destroys its game object once it is marked inactive and its keep-alive interpolator is missing
 * or at 0. Refresh checks this on Start, when SpawnedObjectActive changes and when the keep-alive
 * value changes, so an inactive object lingers while the interpolator is above 0.
 */
using UnityEngine;

public class SpawnedObject : MonoBehaviour
{
	bool spawnedObjectActive;

	public bool SpawnedObjectActive
	{
		get
		{
			return spawnedObjectActive;
		}
		set
		{
			if (value != spawnedObjectActive)
			{
				spawnedObjectActive = value;
				Refresh();
			}
		}
	}
	public Interpolator keepAliveInterpolator;

	void Start()
	{
		if (keepAliveInterpolator != null)
		{
			keepAliveInterpolator.ValueChanged += OnKeepAliveChanged;
		}

		Refresh();
	}

	void OnKeepAliveChanged(Interpolator i) { Refresh(); }

	void OnDestroy()
	{
		if (keepAliveInterpolator != null)
			keepAliveInterpolator.ValueChanged -= OnKeepAliveChanged;
	}

	void Refresh()
	{
		if (!keepAliveInterpolator || keepAliveInterpolator.Value == 0.0f)
		{
			if (!spawnedObjectActive)
				Destroy(gameObject);
		}
	}
}
