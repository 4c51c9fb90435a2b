/*
 * Holds no data or behaviour, so it only marks the objects it is attached to.
 */
using UnityEngine;

public class TogglablePrefabContainer : MonoBehaviour {
	
}
