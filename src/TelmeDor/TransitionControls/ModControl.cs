// An in-world control of a synth setting: its value is the linked interpolator's, saved, with a default to restore.
using UnityEngine;

namespace TelmeDor.TransitionControls {
	public class ModControl : SavableComponent {
		public delegate void ValueChangedHandler(ModControl control);
		public event ValueChangedHandler ValueChanged;

		/// <summary>
		/// The knob or slider the player moves; its range, 0 to Length, is the setting's range.
		/// </summary>
		public Interpolator interpolator;
		public float defaultValue;

		/// <summary>
		/// Reads the value as it glides; a value set is glided to.
		/// </summary>
		public float Value {
			get { return interpolator.Value; }
			set { interpolator.MoveTo(value); }
		}

		void Awake() {
			interpolator.ValueChanged += delegate(Interpolator i) {
				if (ValueChanged != null) {
					ValueChanged(this);
				}
			};
			interpolator.SaveNeeded += delegate(ISavableComponent c) {
				OnSaveNeeded();
			};
		}

		/// <summary>
		/// Only the target is saved; loading warps to it.
		/// </summary>
		public override void SaveLoad(Serializer serializer) {
			float value = interpolator.TargetValue;
			serializer.DoVariable("value", ref value);
			if (serializer.IsLoading()) {
				interpolator.WarpTo(value);
			}
		}
	}
}
