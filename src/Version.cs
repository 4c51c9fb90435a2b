/// <summary>
/// Holds the app and save-format version constants, parses "major.minor.patch" strings into three
/// integers, and compares them part by part.
/// </summary>
public class Version {
	public const string VersionString = "1.0.0";
	public const string SaveVersionString = "0.0.0";
	public const string SongSaveVersionString = "0.0.0";
	public const string SynthSaveVersionString = "0.0.0";
	
	public static bool IsValid(string version) {
		return version != null && ParseVersion(version) != null;
	}
	
	static int[] ParseVersion(string version) {
		var split = version.Split('.');
		// Anything other than exactly three dot-separated integers yields null, e.g. "1.0" or
		// "1.0.x".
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
	
	public static int Compare(string v1, string v2) {
		var parts1 = ParseVersion(v1);
		var parts2 = ParseVersion(v2);
		UnityEngine.Debug.Log("comparing "+parts1[0]+"."+parts1[1]+"."+parts1[2]+" with "+parts2[0]+"."+parts2[1]+"."+parts2[2]);
		// Compares major, then minor, then patch as numbers, so "1.10.0" sorts after "1.9.0".
		var ret = parts1[0].CompareTo(parts2[0]);
		if (ret == 0) {
			ret = parts1[1].CompareTo(parts2[1]);
		}
		if (ret == 0) {
			ret = parts1[2].CompareTo(parts2[2]);
		}
		return ret;
	}
}
