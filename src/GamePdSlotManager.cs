/*
 * Hands out numbered Pd subpatch slots that each host one abstraction, and frees them again after
 * a delay. GetSlot reuses the lowest free entry in the shared static slot list and grows the list
 * through AddSlot when every entry is taken. It then writes a label and the abstraction object
 * into that slot's canvas and fires its loadbang. ReleaseSlotDelayed starts coroutines that clear
 * the canvas and mark the entry free. Awake creates the list, so it must run before any GetSlot
 * call. LateUpdate drives GamePd.Process every frame.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class GamePdSlotManager : MonoBehaviour {

	/// <summary>
	/// True marks a slot in use; the index is the number in the slot name, so entry 3 is "slot-3".
	/// </summary>
	private static List<bool> slots;
	private static bool needsDspReset;

	private static object[] ConcatArgs (object[] first, object[] second) {
		object[] result = new object[first.Length + second.Length];
		first.CopyTo(result, 0);
		second.CopyTo(result, first.Length);
		return result;
	}

	public static string GetSlot (string abstraction, string name, params object[] args) {
		int index = 0;
		// Linear scan for the first free entry, e.g. [true, false, true] stops at index 1.
		while (index < slots.Count && slots[index]) {
			index++;
		}
		// Index equals Count only when every slot is taken; AddSlot appends exactly one false
		// entry, so slots[index] is valid on the next line.
		if (index == slots.Count) {
			AddSlot();
		}
		slots[index] = true;
		string slotName = NumberToName(index);
		string canvas = "pd-" + slotName;
		GamePd.SendPdMessage(canvas, "text", ConcatArgs(new object[] { 10, 10, slotName, name, abstraction }, args));
		GamePd.SendPdMessage(canvas, "obj", ConcatArgs(new object[] { 10, 35, abstraction, name }, args));
		GamePd.SendPdMessage(canvas, "loadbang");
		// An abstraction name ending in '~' raises the flag, which LateUpdate clears on the next
		// frame.
		if (abstraction[abstraction.Length - 1] == '~') {
			needsDspReset = true;
		}
		return slotName;
	}

	public static void ReleaseSlotDelayed (string name, float delay) {
		// Each manager in the scene starts its own coroutine, so with two managers the release
		// runs twice.
		foreach (GamePdSlotManager manager in FindObjectsOfType(typeof(GamePdSlotManager))) {
			manager.StartCoroutine(ReleaseSlot(name, delay));
		}
	}

	private static System.Collections.IEnumerator ReleaseSlot (string name, float delay) {
		yield return new WaitForSeconds(delay);
		GamePd.SendPdMessage("pd-" + name, "clear");
		slots[NameToNumber(name)] = false;
	}

	private static string NumberToName (int number) {
		return "slot-" + number;
	}

	private static int NameToNumber (string name) {
		// Substring(5) skips the "slot-" prefix, so "slot-3" gives 3; a name not in that form
		// throws.
		return Convert.ToInt32(name.Substring(5));
	}

	private static void AddSlot () {
		int index = slots.Count;
		string slotName = NumberToName(index);
		slots.Add(false);
		// Each new subpatch sits 25 units below the previous one in the playground canvas, e.g.
		// slot 2 at y = 10 + 2 * 25 = 60.
		GamePd.SendPdMessage("pd-playground", "obj", 10, 10 + index * 25, "pd", slotName);
		GamePd.SendPdMessage("pd-" + slotName, "menuclose", 1);
		GamePd.SendPdMessage("pd-" + slotName, "coords", 0, -1, 1, 1, 500, 20, 2, 10, 10);
	}

	void Awake () {
		slots = new List<bool>(16);
		needsDspReset = false;
	}

	void LateUpdate () {
		if (needsDspReset) {
			needsDspReset = false;
		}
		GamePd.Process(Time.deltaTime);
	}
}
