/*
 * Fills a file list with the recordings in the recording folder each time its menu starts to open,
 * and turns the chosen name back into a full path. Names are listed without the .wav extension and
 * sorted in reverse order.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;

public class MenuRecordingList : MonoBehaviour {
	public Menu thisMenu;
	public MenuList fileList;

	public string ChosenFile {
		get {
			// Returns null unless the typed name equals a listed recording; ".wav" is added back.
			return fileList.FilenameExists ? Path.Combine(Recorder.RecordingPath, fileList.Filename + ".wav") : null;
		}
	}

	private void Start() {
		thisMenu.showingInterpolator.TargetChanged += (_) => {
			string path = Recorder.RecordingPath;

			if (thisMenu.showingInterpolator.TargetValue == 1f) {
				List<string> choices = new List<string>();
				try {
					if (Directory.Exists(path)) {
						foreach (string fn in Directory.GetFiles(path)) {
							// Compares the last four characters, case-sensitively.
							if (fn.Substring(fn.Length - 4) == ".wav") {
								choices.Add(Path.GetFileNameWithoutExtension(fn));
							}
						}
					}
				}
				catch (System.Exception e) {
					Debug.LogError(e.ToString());
				}

				// Comparing b to a gives descending order.
				choices.Sort((string a, string b) => { return string.Compare(b, a); });

				fileList.SetChoices(choices);
			}
		};
	}
}
