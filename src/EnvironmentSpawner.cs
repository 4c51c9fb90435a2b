/*
 * Places randomly chosen prefabs on surfaces around this object when the player comes within
 * range, and deactivates them when the player leaves. Start makes one empty slot per object to
 * spawn and adds a proximity check whose enter and leave events restart the DoRefresh coroutine.
 * DoRefresh reseeds a System.Random from randomSeed on every run, so each slot regenerates the
 * same prefab, ray and rotation. Empty slots raycast along their direction and instantiate on a
 * hit. OnDrawGizmosSelected replays the same seeded sequence to preview the rays.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class EnvironmentSpawner : MonoBehaviour
{
	/// <summary>
	/// Random choices for one slot, drawn from the seeded generator in a fixed order.
	/// </summary>
	struct SpawnParams
	{
		public int prefabIndex;
		public Vector3 rayDirection;
		public Quaternion rotation;
	}
	
	public float cameraRange = 20.0f;
	public int numberToSpawn = 1;
	public List<SpawnedObject> spawnPrefabs;
	public float raycastDistance = 10.0f;

	public Vector2 spread = new Vector2(10.0f, 10.0f);
	public Vector3 rotationSpread = new Vector3(0.0f, 180.0f, 0.0f);
	public int randomSeed;
	
	private List<SpawnedObject> spawnedObjects;
	private System.Random random;
	
	void Start()
	{
		// A slot stays null until its ray hits something, and every refresh with the player nearby
		// retries null slots.
		spawnedObjects = new List<SpawnedObject>(numberToSpawn);
		for (int i = 0; i < numberToSpawn; ++i)
			spawnedObjects.Add(null);
		
		var checkComponent = gameObject.AddComponent<PlayerProximityCheck>();
		checkComponent.innerRadius = cameraRange;
		checkComponent.outerRadius = cameraRange + 1.0f;
		checkComponent.EnteredRange += delegate(PlayerProximityCheck check) {
			// Stopping by name first keeps a refresh for the opposite direction from running
			// alongside the new one.
			StopCoroutine("DoRefresh");
			StartCoroutine("DoRefresh", true);
		};
		checkComponent.LeftRange += delegate(PlayerProximityCheck check) {
			StopCoroutine("DoRefresh");
			StartCoroutine("DoRefresh", false);
		};
		
	}
	
	Vector2 GeneratePointInCircle(System.Random random)
	{
		float angle = (float)random.NextDouble() * 2.0f * Mathf.PI;
		// The square root spreads points evenly over the disc's area rather than bunching them at
		// the centre; the radius stays within 1.
		float r = Mathf.Sqrt((float)random.NextDouble());
		return new Vector2(Mathf.Cos(angle), Mathf.Sin(angle)) * r;
	}
	
	SpawnParams GenerateSpawnParams(System.Random random)
	{
		var result = new SpawnParams();
		
		// Min clamps to the last index in case the float product rounds up to Count.
		result.prefabIndex = Mathf.Min(Mathf.FloorToInt((float)random.NextDouble() * spawnPrefabs.Count), spawnPrefabs.Count - 1);
		// The disc point times spread gives pitch (x) and yaw (y) in degrees, e.g. spread (10, 10)
		// tilts the ray at most 10 degrees from local forward; the result is in world space.
		result.rayDirection = transform.TransformDirection(Quaternion.Euler(Vector2.Scale(GeneratePointInCircle(random), spread)) * Vector3.forward);
		Vector2 circlePoint = GeneratePointInCircle(random);
		// Uniform in [-1, 1) and scaled by rotationSpread.y, so about ±180 degrees of yaw with the
		// default spread.
		float rotationY = ((float)random.NextDouble() - 0.5f) * 2.0f;
		result.rotation = Quaternion.Euler(Vector3.Scale(rotationSpread,
			new Vector3(circlePoint.x, rotationY, circlePoint.y)
		));
		
		return result;
	}
	
	IEnumerator DoRefresh(bool playerNearby)
	{
		if (playerNearby)
		{
			foreach (var spawnedObject in spawnedObjects)
				if (spawnedObject != null)
					spawnedObject.SpawnedObjectActive = true;
			
			random = new System.Random(randomSeed);
			for(int i = 0; i < spawnedObjects.Count; ++i)
			{
				// Params are generated for filled slots too, so every slot keeps its place in the
				// seeded sequence.
				SpawnParams spawnParams = GenerateSpawnParams(random);
				
				if (spawnedObjects[i] == null)
				{
					RaycastHit hit;
					// Layer mask 1 hits only the Default layer.
					Physics.Raycast(transform.position, spawnParams.rayDirection, out hit, raycastDistance, 1);

					if (hit.collider)
					{
						spawnedObjects[i] = (SpawnedObject)Instantiate(spawnPrefabs[spawnParams.prefabIndex], hit.point, Quaternion.identity);
						spawnedObjects[i].transform.parent = transform;
						spawnedObjects[i].SpawnedObjectActive = true;

						// Turns the object's up axis to the surface normal, then applies the
						// random rotation within that frame.
						spawnedObjects[i].transform.rotation = Quaternion.FromToRotation(Vector3.up, hit.normal) * spawnParams.rotation;
					}
					// Waits one frame per empty slot to spread instantiation over frames.
					yield return null;
				}
			}
		}
		else
		{
			foreach (var spawnedObject in spawnedObjects)
			{
				// Unity's bool check also skips objects that have been destroyed.
				if (spawnedObject)
					spawnedObject.SpawnedObjectActive = false;
				yield return null;
			}
		}
	}

	void OnDrawGizmosSelected()
	{
		// The same seed makes the preview rays match the spawned directions without touching the
		// shared generator.
		var random = new System.Random(randomSeed);
		
		for(int i = 0; i < numberToSpawn; ++i)
		{
			SpawnParams spawnParams = GenerateSpawnParams(random);
			Gizmos.DrawRay(transform.position, spawnParams.rayDirection * raycastDistance);
		}
	}
}
