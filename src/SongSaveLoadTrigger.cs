/*
 * Opens a save/load file menu when its trigger interpolator stops at 1, then handles the chosen
 * filename according to type. Saving wraps the savable component's data with an advanced-controls
 * flag and version strings, writes it under the "Songs" category, and unlocks an achievement.
 * Loading reads that record back and rejects it if its minimum version is newer than the running
 * one or if it needs advanced synths that are still locked. Otherwise it hands the content back to
 * the savable component.
 */
using UnityEngine;
using System.Collections.Generic;

public class SongSaveLoadTrigger : MonoBehaviour {
	private const string category = "Songs";

	public enum Type {
		Save,
		Load
	}
	public Type type;

	public Interpolator interpolator;
	public Menu saveLoadMenu;

	public List<SynthInstrumentControlPanelSwitcher> switchers;
	public Interpolator isAdvancedSynthUnlocked;

	public SavableComponent savableComponent;

	void Start() {
		// Execution continues after the error; UsesAdvancedControls checks whatever switchers are
		// listed.
		if (switchers == null || switchers.Count != 3) {
			Debug.LogError("Wrong number of switchers in SongSaveLoadTrigger, there should be exactly 3");
		}
		
		interpolator.Stopped += (Interpolator _) => {
			if (interpolator.Value == 1f) {
				Debug.Log(this, this);
				MenuManager.PushMenu(saveLoadMenu);
				// The trigger is reset to 0 so the next press fires again.
				interpolator.MoveTo(0f);
			}
		};

		saveLoadMenu.GetComponent<MenuFile>().Category = category;
		saveLoadMenu.GetComponent<MenuFile>().Confirmed += (string filename) => {
			if (type == Type.Save) {
				print("Saving to " + category + ": " + filename);

				Dictionary<string, object> saveData = new Dictionary<string, object>();
				
				// Created empty, then filled by the serializer; save passes false and load passes
				// true as its first argument.
				saveData["Content"] = new Dictionary<string, object>();

				saveData["UseAdvancedControls"] = UsesAdvancedControls();

				savableComponent.SaveLoad(new Serializer(false, (Dictionary<string, object>)saveData["Content"]));

				saveData["version"] = Version.VersionString;
				// minVersion is the value that loads compare against the running version.
				saveData["minVersion"] = Version.SongSaveVersionString;

				GameState.WriteSaveState(category, filename, saveData);

				SteamManager.UnlockAchievement(SteamManager.Achievement.SS1);
			}
			else {
				print("Loading from " + category + ": " + filename);

				bool isUnlocked = isAdvancedSynthUnlocked.TargetValue != 0f;

				try {
					Dictionary<string, object> saveData = GameState.LoadSaveState(category, filename);

					// Check version
					if (saveData.ContainsKey("minVersion") && Version.IsValid(saveData["minVersion"] as string)
						&& Version.Compare(saveData["minVersion"] as string, Version.VersionString) > 0) {
						MenuManager.PopMenu();
						ErrorMenu.Instance.ShowError("You are using a version of FRACT OSC that\nis too old for the song you are trying to\nload.");
						Debug.LogError("Can't load new song: requires " + saveData["minVersion"] + " we are 1.0.0");
						return;

					}

					Debug.LogWarning("data: "+saveData);
					// A missing flag counts as not advanced.
					if (saveData.ContainsKey("UseAdvancedControls") && (bool)saveData["UseAdvancedControls"] && !isUnlocked) {
						MenuManager.PopMenu();
						ErrorMenu.Instance.ShowError("You are trying to load a song that uses advanced\nsynths, this functionality will be available when\nyou unlock the advanced synths.");
						return;
					}
					savableComponent.SaveLoad(new Serializer(true, (Dictionary<string, object>)saveData["Content"]));
				}
				catch (System.Exception e) {
					Debug.LogException(e);
					MenuManager.PopMenu();
					ErrorMenu.Instance.ShowError("There was an error loading the song.");
					return;
				}
			}
			MenuManager.PopMenu();
		};
	}

	/// <summary>
	/// True if any switcher uses advanced controls; an empty list gives false.
	/// </summary>
	private bool UsesAdvancedControls() {
		bool advanced = false;
		foreach (var switcher in switchers) {
			if(switcher.UseAdvancedControls) {
				advanced = true;
			}
		}
		return advanced;
	}
}
