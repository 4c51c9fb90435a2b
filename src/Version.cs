public class Version {
	public const string VersionString = "1.0.0";
	public const string SaveVersionString = "0.0.0";
	public const string SongSaveVersionString = "0.0.0";
	public const string SynthSaveVersionString = "0.0.0";
	
	public static bool IsValid(string version) {
		return version != null && ParseVersion(version) != null;
	}
	
	/// <summary>
	/// Returns null unless the string splits into exactly three dot-separated parts.
	/// </summary>
	static int[] ParseVersion(string version) {
		var split = version.Split('.');
		if (split.Length == 3) {
			var ret = new int[3];
			if (int.TryParse(split[0], out ret[0])
				&& int.TryParse(split[1], out ret[1])
				&& int.TryParse(split[2], out ret[2])) {
				return ret;
			}
			else {
				return null; // invalid
			}
		}
		else {
			return null; // invalid
		}
	}
	
	/// <summary>
	/// Both strings need three parts. Parts compare as numbers, major then minor then patch, so
	/// 1.2.10 is greater than 1.2.9.
	/// </summary>
	public static int Compare(string v1, string v2) {
		var _v1 = ParseVersion(v1);
		var _v2 = ParseVersion(v2);
		UnityEngine.Debug.Log("comparing "+_v1[0]+"."+_v1[1]+"."+_v1[2]+" with "+_v2[0]+"."+_v2[1]+"."+_v2[2]);
		var ret = _v1[0].CompareTo(_v2[0]);
		if (ret == 0) {
			ret = _v1[1].CompareTo(_v2[1]);
		}
		if (ret == 0) {
			ret = _v1[2].CompareTo(_v2[2]);
		}
		return ret;
	}
}
