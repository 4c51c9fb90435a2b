/*
 * Pressing K respawns the player instantly, with no debug check.
 */
using UnityEngine;

public class PlaytestKeys : MonoBehaviour
{
	private void Update()
	{
		if (Input.GetKeyDown(KeyCode.K))
		{
			Player.Get().RespawnInstantly();
		}
	}
}
