/*
 * Runs a block puzzle in three phases by setting a movement state on every child block of three
 * groups found under the scene object "/DrumPuzzle". Start raises the wall and path blocks and
 * sinks the entrance blocks. BeginPuzzle lets the path and entrance blocks react to the player.
 * The fourth ButtonFound call sinks all three groups. Every child of a group must carry a
 * PowerBarDrumPuzzleBlockMovement, because SetBlockStates fetches that component on each child
 * without a check.
 */
using UnityEngine;

public class PowerBarDrumPuzzle : MonoBehaviour {
	private static PowerBarDrumPuzzle instance;

	/// <summary>
	/// Looks the instance up by absolute path on first use and caches it for later calls.
	/// </summary>
	public static PowerBarDrumPuzzle Get () {
		if (instance == null) {
			instance = GameObject.Find ("/DrumPuzzle").GetComponent<PowerBarDrumPuzzle> ();
		}
		if (instance == null) { Debug.LogError ("no PowerBarDrumPuzzle in this scene"); }
		return instance;
	}

	public static GameObject GetBlockLocation () {
		return Get ().transform.Find ("BlockLocation").gameObject;
	}

	public static GameObject GetBlockGroup () {
		return Get ().transform.Find ("Blocks").gameObject;
	}

	public static GameObject GetWallBlockGroup () {
		return Get ().transform.Find ("Blocks/Wall").gameObject;
	}

	public static GameObject GetPathBlockGroup () {
		return Get ().transform.Find ("Blocks/Path").gameObject;
	}

	public static GameObject GetEntranceBlockGroup () {
		return Get ().transform.Find ("Blocks/Entrance").gameObject;
	}

	/// <summary>
	/// Clearing the cache stops Get from handing out a destroyed component after this object goes
	/// away; the next Get searches the scene again.
	/// </summary>
	void OnDestroy () {
		instance = null;
	}

	void Start () {
		SetBlockStates (GetWallBlockGroup(), PowerBarDrumPuzzleBlockMovement.State.AlwaysUp);
		SetBlockStates (GetPathBlockGroup(), PowerBarDrumPuzzleBlockMovement.State.AlwaysUp);
		SetBlockStates (GetEntranceBlockGroup(), PowerBarDrumPuzzleBlockMovement.State.AlwaysDown);
	}

	public void BeginPuzzle () {
		SetBlockStates (GetPathBlockGroup(), PowerBarDrumPuzzleBlockMovement.State.Mobile);
		SetBlockStates (GetEntranceBlockGroup(), PowerBarDrumPuzzleBlockMovement.State.Mobile);
	}

	private int buttonsFound = 0;
	public void ButtonFound () {
		buttonsFound++;
		// The check uses ==, so only the fourth call ends the puzzle; a fifth or later call does
		// nothing.
		if (buttonsFound == 4) {
			EndPuzzle ();
		}
	}

	private void EndPuzzle () {
		SetBlockStates (GetWallBlockGroup(), PowerBarDrumPuzzleBlockMovement.State.AlwaysDown);
		SetBlockStates (GetPathBlockGroup(), PowerBarDrumPuzzleBlockMovement.State.AlwaysDown);
		SetBlockStates (GetEntranceBlockGroup(), PowerBarDrumPuzzleBlockMovement.State.AlwaysDown);
	}

	private void SetBlockStates (GameObject parent, PowerBarDrumPuzzleBlockMovement.State state) {
		foreach (Transform child in parent.transform) {
			child.GetComponent<PowerBarDrumPuzzleBlockMovement> ().SetState (state);
		}
	}
}
