/*
 * Encodes the chosen recording into a .webm video with a bundled encoder and uploads it to
 * YouTube, showing both stages as progress bars in a locked menu. Awake picks the encoder by
 * platform and initialises the upload controller. DoUpload runs as a coroutine: it waits for the
 * menu to open, then runs Encode on a worker thread and copies its progress into the bar each
 * frame. It then starts the upload and polls its progress until the callback fires. Failures
 * unlock and close the menu and show an error; success opens the user's video list in the browser.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;

public class MenuYoutubeUploadProgress : MonoBehaviour {
	public Menu thisMenu;
	public Interpolator encodeProgressInterpolator;
	public Interpolator uploadProgressInterpolator;
	public MenuRecordingList recordingList;
	public MenuTextField title;
	public MenuWidgetSpawner unlistedCheckbox;

	private string encoderPath;
	private string coverArtPath;

	private void Awake() {
		coverArtPath = Path.Combine(Application.streamingAssetsPath, "CoverArt.png");
		// Platforms other than macOS and Windows leave encoderPath null.
		switch (Application.platform) {
		case RuntimePlatform.OSXEditor:
		case RuntimePlatform.OSXPlayer:
			encoderPath = Path.Combine(Application.streamingAssetsPath, "Encoder-osx");
			break;
		case RuntimePlatform.WindowsPlayer:
		case RuntimePlatform.WindowsEditor:
			encoderPath = Path.Combine(Application.streamingAssetsPath, "Encoder-win.exe");
			break;
		default:
			Debug.LogError("Unknown platform, can't encode video.");
			break;
		}
		YoutubeUploadController.Init();
	}

	public void StartUpload() {
		StartCoroutine(DoUpload());
	}

	private IEnumerator DoUpload() {
		string inputFilename = recordingList.ChosenFile;
		// Uses the recording's folder and base name with .webm; for example, take.wav becomes
		// take.webm.
		string webmFilename = Path.Combine(Path.GetDirectoryName(inputFilename), Path.GetFileNameWithoutExtension(inputFilename) + ".webm");

		MenuManager.PushMenu(thisMenu);
		// Locking stops the menu button and the HUD handler from closing the menu mid-upload.
		thisMenu.Locked = true;
		encodeProgressInterpolator.WarpTo(0f);
		uploadProgressInterpolator.WarpTo(0f);
		// Waits so the bars start only once the menu is shown.
		while (!thisMenu.IsOpen) {
			yield return null;
		}
		// The worker thread writes progress and error; this coroutine reads progress each frame
		// and reads error after Join.
		float progress = 0f;
		string error = null;
		System.Threading.Thread thread = new System.Threading.Thread(() => {
			try {
				string result = Encode(inputFilename, webmFilename, delegate(float p) { progress = p; });
				if (result != null) {
					Debug.LogError(result);
					throw new System.Exception("Error encoding: " + result);
				}
			}
			catch (System.Exception e) {
				Debug.LogError("Exception during encode: " + e.ToString());
				error = "There was an error starting the encoding process.";
			}
		});
		thread.Start();
		while (thread.IsAlive) {
			// Clamped because the encoder's numbers are passed through unchanged.
			encodeProgressInterpolator.MoveTo(Mathf.Clamp(progress, 0f, 1f));
			yield return null;
		}
		encodeProgressInterpolator.MoveTo(1f);
		thread.Join();
		if (error != null) {
			thisMenu.Locked = false;
			MenuManager.PopMenu(thisMenu);
			ErrorMenu.Instance.ShowError("Error encoding:\n" + error);
		}
		print("encode done");

		// After an encode error the menu has just been popped, so the upload is skipped.
		if (!thisMenu.IsOpen) {
			yield break;
		}

		bool uploadDone = false;
		bool uploadSuccess = false;
		string uploadLog = null;
		try {
			// The boolean argument is true whenever the checkbox value is nonzero.
			YoutubeUploadController.Upload(webmFilename, title.Text, "This was made in FRACT OSC - A musical exploration game for Windows & Mac. Find out more at http://www.game-site.example", !(unlistedCheckbox.Interpolator.Value == 0f), (bool success, string stderr) => {
				uploadSuccess = success;
				uploadLog = stderr;
				uploadDone = true;
			});
		}
		catch (System.Exception e) {
			Debug.LogError("Exception during upload: " + e.ToString());
			thisMenu.Locked = false;
			MenuManager.PopMenu(thisMenu);
			ErrorMenu.Instance.ShowError("There was an error uploading, please try again.");
			yield break;
		}
		// Polled each frame until the callback sets uploadDone.
		while (!uploadDone) {
			uploadProgressInterpolator.MoveTo(YoutubeUploadController.Progress);
			yield return null;
		}
		uploadProgressInterpolator.MoveTo(1f);

		// Results are acted on only if the menu is still open.
		if (thisMenu.IsOpen) {
			thisMenu.Locked = false;
			MenuManager.PopMenu(thisMenu);
			if (uploadSuccess) {
				Debug.Log("Upload complete: " + uploadLog);
				SteamManager.UnlockAchievement(SteamManager.Achievement.SU1);
				Application.OpenURL("https://www.youtube.com/my_videos");
			}
			else {
				Debug.LogError("There was an error uploading: " + uploadLog);
				ErrorMenu.Instance.ShowError("There was an error uploading, please try again.");
			}
		}
	}

	private string Encode(string inFilename, string outFilename, System.Action<float> setProgress) {
		setProgress(0f);
		print("using encoder: " + encoderPath);
		// The arguments are the input file, the cover art and the output file, in that order.
		var processStartInfo = new System.Diagnostics.ProcessStartInfo(encoderPath, ProcessHelper.EscapeArgs(inFilename, coverArtPath, outFilename));
		processStartInfo.UseShellExecute = false;
		processStartInfo.RedirectStandardOutput = true;
		processStartInfo.RedirectStandardError = true;
		processStartInfo.CreateNoWindow = true;
		using (var process = System.Diagnostics.Process.Start(processStartInfo)) {
			process.OutputDataReceived += (object sender, System.Diagnostics.DataReceivedEventArgs args) => {
				if (args.Data != null) {
					// Each stdout line is expected to be a bare number with a dot, whatever the
					// locale; anything else makes float.Parse throw.
					setProgress(float.Parse(args.Data, System.Globalization.CultureInfo.InvariantCulture));
				}
			};
			// Stdout is read asynchronously for progress lines while stderr is read to its end on
			// this thread.
			process.BeginOutputReadLine();
			
			// Blocks until the encoder closes stderr; the text is returned as the error only when
			// the exit code is nonzero.
			string err = process.StandardError.ReadToEnd();

			process.WaitForExit();
			if (process.ExitCode != 0) {
				return err;
			}
			return null;
		}
	}
}
