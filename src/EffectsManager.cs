/*
 * Owns a fade material and a white flash material, plus the two interpolators that set their
 * alpha. Awake creates both: the fade starts at 1 with time 1, and the flash starts at 0 with time
 * 0.05. The fade writes its alpha only when its value changes, while Update writes the flash every
 * frame with flicker.
 */
using UnityEngine;
using System;

public class EffectsManager : MonoBehaviour
{
	private static EffectsManager instance;
	public static EffectsManager Get() {
		return instance;
	}

	public Material fadeMaterial;
	public Material whiteMaterial;
	
	private Interpolator fadeInterpolator;
	public Interpolator FadeInterpolator { get {
		return fadeInterpolator;
	} }
	
	private Interpolator whiteInterpolator;
	public Interpolator WhiteInterpolator { get {
		return whiteInterpolator;
	} }

	private void Awake() {
		instance = this;
		
		fadeInterpolator = gameObject.AddComponent<Interpolator>();
		fadeInterpolator.time = 1f;
		fadeInterpolator.ValueChanged += new Interpolator.InterpolationEventHandler(FadeChanged);
		fadeInterpolator.WarpTo(1f);

		whiteInterpolator = gameObject.AddComponent<Interpolator>();
		whiteInterpolator.time = 0.05f;
		whiteInterpolator.WarpTo(0f);
	}

	private void Update() {
		Color wc = whiteMaterial.color;
		// Random.value / 5 adds up to 20%; for example, a value of 0.5 with a random of 0.5 gives
		// 0.55.
		wc.a = whiteInterpolator.Value * (1 + UnityEngine.Random.value / 5f);
		whiteMaterial.color = wc;
	}

	private void FadeChanged(Interpolator interpolator) {
		Color fc = fadeMaterial.color;
		fc.a = interpolator.Value;
		fadeMaterial.color = fc;
	}
}
