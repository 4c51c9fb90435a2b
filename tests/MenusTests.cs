// Jobs 4 and 5: the HUD and the 3D menus clicked through the game's Cursor, and the older OnGUI menus clicked
// through GUI.Button's hit test.
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

namespace GameTests;
using Assert = Xunit.Assert;

/// <summary>
/// The constructor builds the logic, the HUD with its menus and the player scene, then runs two
/// frames. IDisposable is implemented so that Dispose can reset MenuManager's static stack after
/// each test.
/// </summary>
public class MenusTests : World, IDisposable
{
	public MenusTests()
	{
		Scene.BuildLogic();
		Scene.BuildHudAndMenus();
		Scene.PlayerScene();
		Scene.Activate();
		Frames(2);
	}

	// MenuManager's stack is static and only its Awake empties it: left full, it holds still the player of a scene without one.
	public override void Dispose()
	{
		// The field is private and static, so it is reached through reflection. It is reset before
		// base.Dispose runs.
		typeof(MenuManager).GetField("menuStack", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
		base.Dispose();
	}

	/// <summary>
	/// The button is held for one frame and released for one, so a reaction on press and one on
	/// release each happen once before the caller goes on.
	/// </summary>
	static void Press(string button) { Input.SetButton(button, true); Frames(1); Input.SetButton(button, false); Frames(1); }

	static MenuWidget Widget(Menu menu, string text)
	{
		// First throws InvalidOperationException when no widget has that text, so a renamed label
		// fails here. A widget without a TextMesh throws NullReferenceException.
		return menu.GetComponentsInChildren<MenuWidget>().First(w => w.GetComponent<TextMesh>().text == text);
	}

	// Points the cursor at the widget (dy up its height), hovers a frame (the pad reads the press while hovered) and
	// presses Interact there.
	static void Click(Menu menu, string text, float dy = 0)
	{
		// The local point (0, dy, 0) goes to world space and then through the HUD camera to screen
		// pixels. For example, dy = 0.4 in the resolution test aims above the Size widget's
		// origin.
		Cursor.CursorPosition = Hud.HudCamera.WorldToScreenPoint(Widget(menu, text).transform.TransformPoint(new Vector3(0, dy, 0)));
		Frames(1);
		Press("Interact");
		// Running 2.5 s lets whatever the click opened or closed finish its transition before the
		// caller asserts.
		Run(2.5f);
	}

	[Fact]
	public void MenuButtonOpensTheMenuWhoseWidgetsChangeASettingOpenASubmenuGoBackAndExit()
	{
		// The HUD starts off. Menu turns it on in the same press, and 1.5 s lets the main menu
		// finish opening.
		Assert.False(Hud.IsActive);
		Press("Menu");
		Assert.True(Hud.IsActive);
		Run(1.5f);
		Assert.True(Scene.mainMenu.IsOpen);
		Assert.Contains(Scene.mainMenu.GetComponentsInChildren<TextMesh>(), t => t.text == Version.VersionString);
		Click(Scene.mainMenu, "Options");
		Assert.False(Scene.mainMenu.IsOpen);
		Assert.True(Scene.optionsMenu.IsOpen);
		Click(Scene.optionsMenu, "VSync");
		// After the VSync click both the setting and QualitySettings.vSyncCount read 0.
		Assert.Equal(0f, Settings.Get("VSync").Value);
		Assert.Equal(0, QualitySettings.vSyncCount);
		Click(Scene.optionsMenu, "Back");
		Assert.True(Scene.mainMenu.IsOpen);
		Click(Scene.mainMenu, "Exit");
		Assert.False(Engine.Running);
	}

	[Fact]
	public void HighLatencyAsksBeforeSwitchingOnAndNotBeforeSwitchingOff()
	{
		Press("Menu");
		Run(1.5f);
		Click(Scene.mainMenu, "Options");
		Click(Scene.optionsMenu, "High latency");
		// Switching on stops at a confirmation menu with the setting still 0, and only OK sets it
		// to 1. Switching off applies at once with no menu. GamePd follows in both directions.
		Assert.True(Scene.highLatencyMenu.IsOpen);
		Assert.Equal(0f, Settings.Get("HighLatency").Value);
		Click(Scene.highLatencyMenu, "OK");
		Assert.True(Scene.optionsMenu.IsOpen);
		Assert.Equal(1f, Settings.Get("HighLatency").Value);
		Assert.True(GamePd.GetUsingHighLatency());
		Click(Scene.optionsMenu, "High latency");
		Assert.True(Scene.optionsMenu.IsOpen);
		Assert.Equal(0f, Settings.Get("HighLatency").Value);
		Assert.False(GamePd.GetUsingHighLatency());
	}

	[Fact]
	public void ALockedMenuCannotBePoppedUntilItUnlocks()
	{
		bool exited = false;
		// The final argument true makes the error menu locked, as the next assert checks. The Menu
		// and Hud presses after it neither pop it nor turn the HUD off.
		ErrorMenu.Instance.ShowError("Broken save", () => exited = true, true);
		Frames(1);
		Assert.True(Scene.errorMenu.Locked);
		Press("Menu");
		Press("Hud");
		Assert.True(Scene.errorMenu.IsOpen);
		Assert.True(Hud.IsActive);
		Run(2.5f);
		// After 2.5 s the "Open save folder" widget targets clickable. OK pops the locked menu,
		// calls the callback and turns off the HUD, which was off before the menu.
		Assert.Equal(1f, Widget(Scene.errorMenu, "Open save folder").clickableInterpolator.TargetValue);
		Click(Scene.errorMenu, "OK");
		Assert.False(Scene.errorMenu.IsOpen);
		Assert.True(exited);
		Assert.False(Hud.IsActive);
	}

	[Fact]
	public void TheHudStateFromBeforeTheFirstMenuIsRestoredAfterTheLast()
	{
		// Menu steps back from Options to the main menu, and a further Menu closes it. The HUD
		// then goes off because it was off before the first menu.
		Press("Menu");
		Run(1.5f);
		Click(Scene.mainMenu, "Options");
		Press("Menu");
		Run(1.5f);
		Assert.True(Scene.mainMenu.IsOpen);
		Press("Menu");
		Assert.False(Hud.IsActive);

		// The second round starts with the HUD already on, so closing the menu must leave it on.
		Press("Hud");
		Assert.True(Hud.IsActive);
		Press("Menu");
		Run(1.5f);
		// A hold that moves the cursor closes nothing, and leaves none of its movement to the tap after it.
		Input.SetButton("Hud", true); Input.SetAxis("Mouse X", 5); Run(0.5f);
		Input.SetButton("Hud", false); Input.SetAxis("Mouse X", 0); Frames(1);
		// The hold leaves the main menu open. One tap of Hud then closes the menu and keeps the
		// HUD on as before it, and a second tap turns the HUD off.
		Assert.True(Scene.mainMenu.IsOpen);
		Press("Hud");
		Assert.False(Scene.mainMenu.IsOpen);
		Assert.True(Hud.IsActive);
		Press("Hud");
		Assert.False(Hud.IsActive);
	}

	[Fact]
	public void AWidgetMadeWhileTheHudIsOnShowsAtFullSizeFromTheStart()
	{
		Press("Hud");
		// The widget is made after the HUD is on. Activate is called again so the new components
		// start, and one second later the renderer is enabled and the scale is exactly one.
		var widget = Scene.MakeWidget("Late", null, Vector3.zero, 0);
		var look = Scene.Add<Renderer>(widget.gameObject);
		Scene.Activate();
		Run(1);
		Assert.True(look.enabled);
		Assert.Equal(Vector3.one, widget.transform.localScale);
	}

	[Fact]
	public void AResolutionSwitchIsRevertedUnlessConfirmedInTime()
	{
		Press("Menu");
		Run(1.5f);
		Click(Scene.mainMenu, "Options");
		Click(Scene.optionsMenu, "Resolution");
		// Each pass picks Size (0.4 above its origin), Windowed and Apply. While the confirmation
		// is open the screen is still 1920×1080 full screen. Pass 0 waits 15 s for the
		// confirmation to close by itself, and pass 1 clicks Keep.
		for (int keep = 0; keep < 2; keep++)
		{
			Click(Scene.resolutionMenu, "Size", 0.4f);
			Click(Scene.resolutionMenu, "Windowed");
			Click(Scene.resolutionMenu, "Apply");
			Assert.True(Scene.resolutionConfirm.IsOpen);
			Assert.Equal(new[] { 1920, 1080 }, new[] { Screen.width, Screen.height });
			Assert.True(Screen.fullScreen);
			if (keep == 1) Click(Scene.resolutionConfirm, "Keep");
			else Run(15);
			Assert.False(Scene.resolutionConfirm.IsOpen);
			Assert.Equal(keep == 1, Screen.fullScreen);
			Assert.Equal(keep == 1 ? 1080 : 720, Screen.height);
			// Back in a window the cursor is let go until a click in the window takes it again.
			Assert.Equal(keep == 1, Screen.lockCursor);
			// Each pass ends with a held left click in the window, so both passes begin with the
			// cursor taken.
			Input.SetMouseButton(0, true);
			Run(1.5f);
			Input.SetMouseButton(0, false);
		}
	}

	[Fact]
	public void ASettingChangedOnEitherSideMovesTheOtherAndInputFollowsIt()
	{
		Press("Menu");
		Run(1.5f);
		Click(Scene.mainMenu, "Options");
		var slider = Widget(Scene.optionsMenu, "Mouse sensitivity");
		var setting = Settings.Get("MouseSensitivity");
		// No frame runs between these two lines, so the slider's target follows a setting changed
		// from outside at once.
		setting.MoveTo(1);
		Assert.Equal(1f, slider.interpolator.TargetValue);

		Cursor.CursorPosition = Hud.HudCamera.WorldToScreenPoint(slider.transform.position);
		// Interact is held on the slider while Mouse X is -10 for five frames, which drags it from
		// 1. Mouse X is then left at 1 so the cursor axis reads the sensitivity factor itself.
		Input.SetButton("Interact", true);
		Input.SetAxis("Mouse X", -10);
		Frames(5);
		Input.SetButton("Interact", false);
		Input.SetAxis("Mouse X", 1);
		Run(1);
		Assert.InRange(setting.Value, 0.1f, 0.9f);
		Assert.Equal(slider.interpolator.TargetValue, setting.TargetValue);
		// The factor is 0.5·4^value: 0.5 at 0, 1 at 0.5, 2 at 1.
		Assert.Equal(0.5f * Mathf.Pow(4, setting.Value), InputManager.GetCursorAxes(false).x, 4);
	}

	// Each widget's own Hologram takes the cursor only while the widget is clickable: MenuFile's OK with no name takes no click.
	[Fact]
	public void AWidgetThatIsNotClickableTakesNoClick_AFileMenuSavesNoEmptyName()
	{
		// The button is made under an inactive parent, so it is not live in the scene while
		// MakeFileMenu uses it.
		var prefabs = new GameObject("Prefabs");
		prefabs.SetActive(false);
		var file = Scene.MakeFileMenu("SaveSong", true, Scene.MakeWidget("Button", prefabs.transform, Vector3.zero, 0));
		file.Category = "Songs";
		var saved = new System.Collections.Generic.List<string>();
		// Every confirmed name is appended, so saved records each Confirmed call in order.
		file.Confirmed += saved.Add;
		Scene.Activate();
		MenuManager.PushMenu(file.thisMenu);
		Run(1.5f);
		// With no name typed, OK takes no click and nothing is saved. After typing "Song" and one
		// second, the same click saves exactly that one name.
		Click(file.thisMenu, "OK");
		Assert.Empty(saved);
		Input.Type("Song");
		Run(1);
		Click(file.thisMenu, "OK");
		Assert.Equal(new[] { "Song" }, saved);
	}

	[Fact]
	public void UnlockAllAsksFirstThenUnlocksEveryUnlockableValueAndIsGreyedOut()
	{
		Press("Menu");
		Run(1.5f);
		Click(Scene.mainMenu, "Options");
		Click(Scene.optionsMenu, "Unlock all");
		// Unlock all first opens a question menu while goalDone still targets 0. Confirming sets
		// the setting and every unlock interpolator's target to 1, and sets the widget's clickable
		// target to 0.
		Assert.True(Scene.unlockAllMenu.IsOpen);
		Assert.Equal(0f, Scene.goalDone.TargetValue);
		Click(Scene.unlockAllMenu, "UNLOCK ALL");
		Assert.True(Scene.optionsMenu.IsOpen);
		Assert.Equal(1f, Settings.Get("UnlockAll").TargetValue);
		Assert.All(Scene.unlockAll.unlockInterpolators, i => Assert.Equal(1f, i.TargetValue));
		Assert.Equal(0f, Scene.unlockAll.widget.ClickableInterpolator.TargetValue);
	}

	[Fact]
	public void NotificationsShowForAWhileUnlessSuppressed()
	{
		NotificationDisplay.ShowNotification("SCREENSHOT TAKEN", false);
		Assert.Equal("SCREENSHOT TAKEN", Scene.notifications.textMesh.text);
		// Running 0.1 s past showTime clears the text. Suppress is on only around the one call, so
		// the notification made then shows nothing and later notifications are not suppressed.
		Run(Scene.notifications.showTime + 0.1f);
		Assert.Equal("", Scene.notifications.textMesh.text);
		ShowNotification.Suppress = true;
		NotificationDisplay.ShowNotification("UNLOCKED", false);
		ShowNotification.Suppress = false;
		Assert.Equal("", Scene.notifications.textMesh.text);
	}
}

/// <summary>
/// The constructor builds the logic and the OnGUI menus and runs one frame. The test has no player
/// scene.
/// </summary>
public class OldMenusTests : World
{
	public OldMenusTests()
	{
		Scene.BuildLogic();
		Scene.BuildOldMenus();
		Scene.Activate();
		Frames(1);
	}

	// A left click at a point given in GUI coordinates (y down from the top).
	static void Click(Vector2 gui)
	{
		// GUI y counts down from the top while the mouse position counts up. For example, GUI y
		// 100 on a 1080-pixel screen becomes 980.
		Input.SetMousePosition(new Vector3(gui.x, Screen.height - gui.y, 0));
		Input.SetMouseButton(0, true);
		Frames(1);
		Input.SetMouseButton(0, false);
		Frames(1);
	}

	[Fact]
	public void MenuOpensTheOldOptionsAndDialogsAnswerClicksInsideTheirButtons()
	{
		// One frame of Menu pushes the options, leaving the stack non-empty and the cursor free.
		// Of the two clicks, only the one at (-180, 154) from the centre empties the stack and
		// locks the cursor again.
		Input.SetButton("Menu", true);
		Frames(1);
		Input.SetButton("Menu", false);
		Assert.False(GUIManager.StackEmpty);
		Assert.False(Screen.lockCursor);
		Click(MenuUtils.Center() + new Vector2(-180, 100));
		Assert.False(GUIManager.StackEmpty);
		Click(MenuUtils.Center() + new Vector2(-180, 154));
		Assert.True(GUIManager.StackEmpty);
		Assert.True(Screen.lockCursor);

		bool confirmed = false;
		Scene.oldConfirmation.confirmAction = () => confirmed = true;
		GUIManager.PushMenu(Scene.oldConfirmation);
		// At 1920×1080 this is the GUI point (1010, 495). Screen.width / 2 is integer division.
		Click(new Vector2(Screen.width / 2 + 50, Screen.height / 2 - 75 + 30));
		Assert.True(confirmed);
		Assert.True(GUIManager.StackEmpty);

		GUIManager.PushMenu(Scene.oldOptions); // which frees the mouse for the dialogs
		// While both dialogs have alpha 0, the click leaves the choice at -1. After their alphas
		// are raised and 0.5 s has run, the same click answers 1, and the one at (0, 40) confirms
		// the notification.
		Click(MenuUtils.Center() + new Vector2(105, 40));
		Assert.Equal(-1, Scene.choiceDialog.result);
		Scene.choiceDialog.alpha.MoveTo(1);
		Scene.notificationDialog.alpha.MoveTo(1);
		Run(0.5f);
		Click(MenuUtils.Center() + new Vector2(105, 40));
		Assert.Equal(1, Scene.choiceDialog.result);
		Click(MenuUtils.Center() + new Vector2(0, 40));
		Assert.True(Scene.notificationDialog.confirmed);
	}
}

public class OldMenusSceneTests : World
{
	[Fact]
	public void ZonesRaiseTheirDialogsAndResetRespawnsThePlayerAndClosesTheMenu()
	{
		// The scene builder makes the player. Standing at (3.5, 1, 0) raises only the choice
		// dialog's alpha, and moving to (0, 1, 6) lowers it again.
		Scene.BuildOldMenusScene();
		Frames(2);
		Scene.player.transform.position = new Vector3(3.5f, 1, 0);
		Run(0.5f);
		Assert.Equal(1, Scene.choiceDialog.alpha.Value);
		Assert.Equal(0, Scene.notificationDialog.alpha.Value);
		Scene.player.transform.position = new Vector3(0, 1, 6);
		Run(0.5f);
		Assert.Equal(0, Scene.choiceDialog.alpha.Value);

		GUIManager.PushMenu(Scene.oldOptions);
		// One click at this fixed point, followed by a second of running, leaves the GUI stack
		// empty and the player back at (0, 1, 0).
		Input.SetMousePosition(new Vector3(923, 284, 0));
		Input.SetMouseButton(0, true);
		Frames(1);
		Input.SetMouseButton(0, false);
		Run(1);
		Assert.True(GUIManager.StackEmpty);
		Assert.Equal(new Vector3(0, 1, 0), Scene.player.transform.position);
	}
}
