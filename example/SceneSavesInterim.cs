// Interim, until the Audio, Menus and Player parts are on main (drop this file then): the least of their objects that
// the saves need here, a SceneManager to send LoadGame, an ErrorMenu to queue errors (the intro holds them until the
// player has played it) and the player's body to walk into a home with `move Player x y z`.
using UnityEngine;

public static partial class Scene
{
	static partial void BuildSavesInterim()
	{
		Add<SceneManager>(Node("SceneManager"), s => s.fadeInterpolator = Value("Fade", s.transform));
		Add<ErrorMenu>(Node("ErrorMenu"));
		Add<CapsuleCollider>(Node("Player", null, new Vector3(0, 1, -10)));
	}
}
