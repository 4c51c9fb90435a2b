/*
 * Drives a scene's lifecycle and relays Unity's update calls as events. On the first Update it
 * starts initialization, which fades in and fires LoadGame, the audio init handlers and
 * InitializationDone, in that order. LoadScene fades out, fires UninitializeAudio, then quits or
 * loads the next scene. Other scripts hook per-frame work into UpdateMain, UpdateLate and
 * FixedUpdateMain.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

public class SceneManager : MonoBehaviour
{
	public bool initializationStarted;
	public Interpolator fadeInterpolator;
	
	private int refreshRate;
	/// <summary>
	/// A list, so audio init handlers run in subscription order; removing one drops only its first
	/// matching entry.
	/// </summary>
	private List<Handler> initializeAudioHandlers = new List<Handler>();

	#region Loading
	public bool Playing { get { return fadeInterpolator.TargetValue == 1; } }
	public delegate void Handler();
	public enum Scene
	{
		Unknown,
		
		Exit,
		Studio,
		SynthWorld,
	}
	#endregion
	
	#region Events
	public event Handler LoadGame;
	public event Handler InitializeAudio
	{
		add
		{
			initializeAudioHandlers.Add(value);
		}
		remove
		{
			initializeAudioHandlers.Remove(value);
		}
	}
	public event Handler InitializationDone;
	public event Handler UninitializeAudio;
	public event Handler UpdateMain;
	public event Handler UpdateLate;
	public event Handler FixedUpdateMain;
	#endregion
	
	public static SceneManager Instance { get; private set; }
	/// <summary>
	/// True after a transition toward any scene other than Exit.
	/// </summary>
	public static bool IsSceneChangeForLoading { get; private set; }

	private bool firstUpdate = true;
	
	private void Awake()
	{
		Instance = this;
	}

	private void Start()
	{
		Settings.Get("VSync").Stopped += _ => ApplyVSync();
		ApplyVSync();
	}

	private void ApplyVSync()
	{
		// Any nonzero setting turns vsync on with one sync per frame.
		QualitySettings.vSyncCount = Settings.Get("VSync").TargetValue == 0 ? 0 : 1;
	}
	
	private void Update()
	{
		if (firstUpdate)
		{
			firstUpdate = false;
			StartCoroutine(Initialize());
		}
		// Matches the target frame rate to the display's refresh rate and reapplies it whenever
		// that changes; refreshRate starts at 0, so the first frame sets it.
		if (refreshRate != Screen.currentResolution.refreshRate)
		{
			refreshRate = Screen.currentResolution.refreshRate;
			Application.targetFrameRate = refreshRate;
		}
		if (UpdateMain != null)
		{
			UpdateMain();
		}
	}
	
	private void LateUpdate()
	{
		if(UpdateLate != null)
		{
			UpdateLate();
		}
	}
	
	private void FixedUpdate()
	{
		if (FixedUpdateMain != null)
		{
			FixedUpdateMain();
		}
	}
	
	public void LoadScene(Scene scene)
	{
		StartCoroutine(Uninitialize(scene));
	}

	private static Scene NameToScene(string name)
	{
		if (name == "Studio")
		{
			return Scene.Studio;
		}
		if (name == "world2")
		{
			return Scene.SynthWorld;
		}
		return Scene.Unknown;
	}
	
	/// <summary>
	/// Level names that aren't recognized map to Unknown.
	/// </summary>
	public Scene CurrentScene { get { return NameToScene(Application.loadedLevelName); } }

	#region Init and cleanup
	private IEnumerator Initialize()
	{
		// Only initialize once
		if (initializationStarted)
		{
			Debug.LogWarning("trying to initialize scene twice");
			yield break;
		}
		initializationStarted = true;
		
		print("Initializing");
		yield return null; // For singletons time to set up
		fadeInterpolator.MoveTo(1);
		
		// Do load handlers
		if (LoadGame != null)
		{
			LoadGame();
		}
		// Do init handlers
		foreach (var initHandler in initializeAudioHandlers)
		{
			initHandler();
		}
		if (InitializationDone != null)
		{
			InitializationDone();
		}
	}
	
	private void OnDestroy()
	{
		// Uninitialize handlers don't get called
		// if the game is shut down without going 
		// through the uninitialize process
		if (fadeInterpolator.TargetValue != 0)
		{
			if (UninitializeAudio != null)
			{
				UninitializeAudio();
			}
		}
	}
	
	private IEnumerator Uninitialize(Scene targetScene)
	{
		// Only uninitialize once
		if (fadeInterpolator.TargetValue != 1)
		{
			Debug.LogWarning("trying to close scene when already closing scene");
			yield break;
		}
		
		print("Uninitializing with target: " + targetScene);
		IsSceneChangeForLoading = !(targetScene == Scene.Exit);
		
		// Close
		fadeInterpolator.MoveTo(0);
		Hud.IsActive = false;
		GamePd.FadeOutAudio();
		// Waits frame by frame until the fade-out fully reaches 0 before tearing down audio.
		while (fadeInterpolator.Value != 0)
		{
			yield return null;
		}
		if (UninitializeAudio != null)
		{
			UninitializeAudio();
		}
		
		// Load next scene
		if (targetScene == Scene.Exit)
		{
			Application.Quit();
		}
		else
		{
			string sceneName;
			if (targetScene == Scene.SynthWorld)
			{
				sceneName = "world2";
			}
			else if(targetScene == Scene.Studio)
			{
				sceneName = "Studio";
			}
			else
			{
				// Unknown cannot be loaded; the fade-out and audio teardown have already happened
				// when this throws.
				throw new Exception("Transitioning to invalid scene");
			}
			yield return Application.LoadLevelAsync(sceneName);
		}
	}
	#endregion
}
