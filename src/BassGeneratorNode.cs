using UnityEngine;

/// <summary>
/// A tile of BassGeneratorGrid. Its outlets turn in quarter turns with rotationInterpolator's
/// target (wrapping, Length 4, stepped by a ClickInterpolation), and NodeChanged tells the grid.
/// </summary>
public class BassGeneratorNode : MonoBehaviour {
	public enum SoundType { Active, Passive, SideSwapper }

	/// <summary>
	/// Grid steps in (x, z), in the outlets' order: +x, +z, -x, -z.
	/// </summary>
	public static Vector2[] DirectionToVector = { new Vector2 (1, 0), new Vector2 (0, 1), new Vector2 (-1, 0), new Vector2 (0, -1) };

	public event System.Action<BassGeneratorNode> NodeChanged;

	public bool[] outlets = new bool[4];
	public bool isEmitter;
	public int modulation;
	public bool isGate;
	public int gateSignal;
	public SoundType soundType;
	public Interpolator rotationInterpolator;
	public Interpolator isActivatedInterpolator;

	public bool IsEmitter { get { return this.isEmitter; } }
	public int Modulation { get { return this.modulation; } }
	public int Signal { get; set; }

	/// <summary>
	/// A gate passes only its own signal; other tiles pass any.
	/// </summary>
	public bool AcceptsModulation (int signal) {
		return !this.isGate || signal == this.gateSignal;
	}

	/// <summary>
	/// Each quarter turn (90 degrees about y, as Unity turns) moves outlet i to direction i - 1.
	/// </summary>
	public bool[] RotatedOutlets {
		get {
			int turns = this.rotationInterpolator != null ? Mathf.RoundToInt (this.rotationInterpolator.TargetValue) : 0;
			var rotated = new bool[4];
			for (int i = 0; i < 4; i++) {
				rotated[i] = this.outlets[(i + turns) % 4];
			}
			return rotated;
		}
	}

	/// <summary>
	/// The first NodeChanged draws the grid as the scene starts; later ones follow each turn.
	/// </summary>
	void Start () {
		if (this.rotationInterpolator != null) {
			this.rotationInterpolator.TargetChanged += _ => Changed ();
		}
		Changed ();
	}

	void Changed () {
		if (NodeChanged != null) {
			NodeChanged (this);
		}
	}
}
