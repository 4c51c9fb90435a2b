/*
 * Lets a component save and load through a Serializer and announce when it needs saving.
 */
using UnityEngine;

public interface ISavableComponent {
	void SaveLoad(Serializer s);
	event SaveNeededHandler SaveNeeded;
}

public delegate void SaveNeededHandler(ISavableComponent component);
