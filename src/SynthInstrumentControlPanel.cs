using UnityEngine;
using System.Collections.Generic;

using TelmeDor.TransitionControls;

public class SynthInstrumentControlPanel : SavableComponent {
	[System.Serializable]
	public class Setting {
		public string name;
		public ModControl control;
	}
	
	// these should be linked in the inspector
	public List<Setting> settings;
	public List<SynthNode> nodes;
	public Interpolator activeInterpolator;
	public Interpolator restoreDefaultsInterpolator;
	
	// in order to smooth this out we only send settings messages 20x/second max
	private float lastUpdateTime;
	private const float UpdateDelay = .05f;
	private List<Setting> settingsToUpdate = new List<Setting>();
	
	/// <summary>
	/// With no interpolator linked, the panel counts as always active.
	/// </summary>
	private bool IsActive() {
		return activeInterpolator == null || activeInterpolator.TargetValue != 0;
	}
	
	// Use this for initialization
	void Start() {
		foreach (SynthNode node in nodes) {
			// A newly created instrument has none of the panel's values yet, so everything is
			// resent straight away without waiting for the throttle.
			node.InstrumentSourceCreated += delegate(SynthNode n) {
				// it's easiest to just send all the settings in this case
				UpdateAllSettings();
			};
		}
		foreach (Setting setting in settings) {
			setting.control.ValueChanged += delegate (ModControl c) {
				UpdateSetting(setting);
			};
			setting.control.SaveNeeded += delegate(ISavableComponent c) {
				OnSaveNeeded();
			};
			
			// initialize all settings
			UpdateSetting(setting);
		}
		if (activeInterpolator != null) {
			activeInterpolator.TargetChanged += delegate(Interpolator i) {
				if (activeInterpolator.TargetValue == 1) {
					// we've just been shown, so make sure we have the right values
					UpdateAllSettings();
				}
			};
		}
		if (restoreDefaultsInterpolator != null) {
			restoreDefaultsInterpolator.Stopped += delegate(Interpolator i) {
				// Restoring defaults is triggered when the interpolator comes to rest at 1. It is
				// moved back to 0 so it can be triggered again, and setting each Value fires
				// ValueChanged, which queues that setting.
				if (restoreDefaultsInterpolator.Value == 1) {
					restoreDefaultsInterpolator.MoveTo(0);
					
					foreach (Setting setting in settings) {
						setting.control.Value = setting.control.defaultValue;
					}
				}
			};
		}
		SceneManager.Instance.UpdateMain += OnUpdate;
	}

	void OnDestroy() {
		SceneManager.Instance.UpdateMain -= OnUpdate;
	}
	
	void OnUpdate() {
		if (IsActive()
			&& Time.time > lastUpdateTime + UpdateDelay
			&& settingsToUpdate.Count > 0)
		{
			lastUpdateTime = Time.time;
			Flush();
		}
	}
	
	/// <summary>
	/// If the panel is inactive, the queue is kept as it is and not sent.
	/// </summary>
	void Flush() {
		if (IsActive()) {
			foreach (Setting setting in settingsToUpdate) {
				foreach (SynthNode node in nodes) {
					// Nodes with no instrument or component yet are skipped; they get all values
					// when InstrumentSourceCreated fires.
					if (node.GetInstrument() != null && node.GetInstrument().GetComponent() != null) {
						// note: it would be much better for the setting to take a real message...
						node.GetInstrument().GetComponent().SendComponentMessage(
							setting.name, "float", setting.control.Value
						);
					}
				}
			}
			settingsToUpdate.Clear();
		}
	}
	
	void UpdateAllSettings() {
		settingsToUpdate.Clear();
		foreach (Setting setting in settings) {
			if (setting.control.enabled) {
				settingsToUpdate.Add(setting);
			}
		}
		Flush();
	}
	
	/// <summary>
	/// Changes made while the panel is inactive are dropped, not queued; showing the panel again
	/// resends all settings.
	/// </summary>
	void UpdateSetting(Setting setting) {
		if (IsActive()
			&& setting.control.enabled
			&& !settingsToUpdate.Contains(setting))
		{
			settingsToUpdate.Add(setting);
		}
	}
	
	public override void SaveLoad(Serializer serializer) {
		foreach (Setting setting in settings) {
			serializer.DoSavableComponent(setting.control.name, setting.control);
		}
	}
}
