// The older OnGUI menus as a scene of their own, "OldMenus" (`Example.exe OldMenus`): the logic part, the old menus
// and the player's part. "button Menu" opens OptionsMenuOld; "mouse x y" and "click" press its buttons, at (from the
// bottom left of the 1280x720 screen): Return 460,206, Exit 820,206, Reset 923,284, Studio 640,611, world2 640,109.
// Three zones on the player's floor raise a dialog while the player stands in them: the choice dialog at x 3.5 (its
// choices at 535,320 and 745,320), the load dialog at x -3.5 and the notification at z 9 (continue at 640,320).
// The dialogs take the mouse while the old menu is open, which frees it (a locked cursor stays at the centre).
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

public static partial class Scene
{
	public static void BuildOldMenusScene()
	{
		BuildLogic();
		BuildOldMenus();
		PlayerScene();
		Activate();
		var load = Built<LoadDialog>();
		DialogZone(choiceDialog, new Vector3(3.5f, 1.1f, 0), () => choiceDialog.alpha);
		DialogZone(load, new Vector3(-3.5f, 1.1f, 0), () => load.alpha);
		DialogZone(notificationDialog, new Vector3(0, 1.1f, 9), () => notificationDialog.alpha);
	}

	// A dialog makes its alpha in its Start, so the zone that drives it is joined to it once the dialog has started.
	static void DialogZone(MonoBehaviour dialog, Vector3 at, System.Func<Interpolator> alpha)
	{
		dialog.StartCoroutine(AfterStart(() => { MakeTriggerZone(at, new Vector3(2, 2, 2), alpha()); Activate(); }));
	}

	static IEnumerator AfterStart(System.Action then)
	{
		yield return null;
		then();
	}

	static void OldMenusStatus(List<string> parts)
	{
		if (oldOptions == null || choiceDialog.alpha == null) return;
		var result = choiceDialog.result;
		parts.Add(string.Format(CultureInfo.InvariantCulture, "old menu {0}, choice dialog {1:0.00} chose {2}, load dialog {3:0.00}, notification {4:0.00} confirmed {5}",
			GUIManager.StackEmpty ? "closed" : "open", choiceDialog.alpha.Value, result < 0 ? "-" : result == 0 ? "first" : "second",
			Built<LoadDialog>().alpha.Value, notificationDialog.alpha.Value, notificationDialog.confirmed ? "yes" : "no"));
	}
}
