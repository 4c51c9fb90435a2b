// Interim, for the saves to run here until the other parts are on main; drop each line with its part: the Audio
// part's SceneManager (issue 3), the Menus part's HUD, menu stack and error menu (issue 5), and the Player part's body
// with its camera and cursor (issue 6; `move Player x y z` walks it into a home).
using UnityEngine;

public static partial class Scene
{
	static partial void BuildSavesInterim()
	{
		var body = Node("Player", null, new Vector3(0, 1, -10));
		Add<CapsuleCollider>(body);
		Add<Camera>(body).gameObject.tag = "MainCamera";
		Add<Cursor>(body, c => { c.cursorDirection = body.transform; c.enabled = false; });
		Add<Hud>(Node("Hud"), h => h.hudActiveInterpolator = Value("Active", h.transform));
		Add<MenuManager>(Node("MenuManager"));
		var prefabs = new GameObject("Prefabs");
		prefabs.SetActive(false);
		var widget = Add<MenuButton>(Node("Widget", prefabs.transform), b => { b.interpolator = Value("Pressed", b.transform); b.clickableInterpolator = Value("Clickable", b.transform); b.textMesh = Add<TextMesh>(b.gameObject); });
		var menu = Add<Menu>(Node("ErrorMenu"), m => m.showingInterpolator = Value("Showing", m.transform));
		Add<ErrorMenu>(menu.gameObject, e => { e.thisMenu = menu; e.okButton = Widget("OK", menu.transform, widget); e.textMesh = Add<TextMesh>(menu.gameObject); e.openSaveFolderShowingInterpolator = Value("SaveFolder", menu.transform); });
	}
}
