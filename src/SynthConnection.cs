/*
 * Tracks one directed link between two SynthNodes of a SynthPuzzleNetwork, including its active
 * state and whether a physics obstacle cuts it. When either endpoint is blockable, a staggered
 * coroutine reruns a linecast every 0.2 to 0.25 s. Each run reports changes in blocked state to
 * the network and, while the link is active, sends hit and release messages to the obstacle in the
 * way. OnConnectionChange is the inbound path that updates the active and blocked flags.
 */
using UnityEngine;
using System.Collections;

public class SynthConnection : MonoBehaviour {
	
	#region fields
	
	private SynthPuzzleNetwork network;
	private SynthNode source;
	private SynthNode destination;
	
	private bool connectionActive;
	
	/// <summary>
	/// Starts true, so the first refresh that finds no obstacle reports SetConnectionBlocked(false)
	/// to the network.
	/// </summary>
	private bool blocked = true;
	private Vector3 hitPoint;
	private Transform lastHitObstacle;
	
	#endregion
	
	#region events
	
	public delegate void ActiveChangedHandler(SynthConnection connection);
	
	public event ActiveChangedHandler ActiveChanged;
	
	#endregion
	
	#region setup
	
	public void Initialize(SynthPuzzleNetwork network, SynthNode source, SynthNode destination) {
		Assert.Condition(this.source == null, "SynthConnection should only be initialized once");
		Assert.NonNull(network);
		Assert.NonNull(source);
		Assert.NonNull(destination);
		
		this.network = network;
		this.source = source;
		this.destination = destination;
		
		RefreshConnection();
		
		if (source.isBlockable || destination.isBlockable) {
			StartCoroutine(ObstacleCheckLoop());
		}
	}
	
	#endregion
	
	#region accessors
	
	public SynthParams GetSignal() {
		return source.GetOutputSignal();
	}
	
	public SynthNode GetSource() {
		return source;
	}
	
	public void SetActive(bool active) {
		network.SetConnectionActive(source, destination, active);
	}
	
	public bool GetActive() {
		return connectionActive;
	}
	
	#endregion
	
	#region signals
	
	/// <summary>
	/// ActiveChanged fires only when the active flag actually flips, while blocked is overwritten
	/// on every call.
	/// </summary>
	public void OnConnectionChange(bool active, bool blocked) {
		if (connectionActive != active) {
			connectionActive = active;
			if (ActiveChanged != null) {
				ActiveChanged(this);
			}
		}
		this.blocked = blocked;
	}
	
	public SynthNode GetDestination() {
		return destination;
	}
	
	public Vector3 GetHitPoint() {
		return blocked ? hitPoint : destination.transform.position;
	}
	
	#endregion
	
	#region graphics
	
	void OnDrawGizmos() {
		if (destination != null) {
			Gizmos.color = Color.blue;
			Gizmos.DrawLine(this.source.transform.position, GetHitPoint());
		}
	}
	
	void RefreshConnection() {
		if (destination == null) {
			return;
		}
		RaycastHit hit = default;
		// Pairs where neither endpoint is blockable are never blocked; otherwise only colliders on
		// the Synth Obstacle layer count. hit.point is kept from the last blocked cast for
		// GetHitPoint.
		bool newBlocked = (source.isBlockable || destination.isBlockable) 
			&& Physics.Linecast(
				this.source.transform.position,
				destination.transform.position,
				out hit,
				1 << (LayerMask.NameToLayer("Synth Obstacle"))
			);
		if (newBlocked) {
			hitPoint = hit.point;
		}
		// An obstacle is held only while the link is both blocked and active. On any change, the
		// previous obstacle gets a release before the new one gets a hit carrying the source
		// signal.
		Transform obstacle = newBlocked && connectionActive ? hit.transform : null;
		if (obstacle != lastHitObstacle) {
			if (lastHitObstacle) lastHitObstacle.SendMessage("OnSynthObstacleRelease", SendMessageOptions.DontRequireReceiver);
			if (obstacle) obstacle.SendMessage("OnSynthObstacleHit", GetSignal(), SendMessageOptions.DontRequireReceiver);
			lastHitObstacle = obstacle;
		}
		if (newBlocked != blocked) {
			network.SetConnectionBlocked(source, destination, newBlocked);
		}
		blocked = newBlocked;
	}
	
	IEnumerator ObstacleCheckLoop() {
		yield return new WaitForSeconds(Random.value * 0.225f); // don't sync up the checks
		while (true) {
			yield return new WaitForSeconds(0.2f + Random.value * 0.05f);
			RefreshConnection();
		}
	}
	
	#endregion
	
}
