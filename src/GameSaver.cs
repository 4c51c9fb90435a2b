using System;
using System.Collections.Generic;
using UnityEngine;
using JsonFx.Json;

/// <summary>
/// Keeps the single in-memory copy of the world save, marks it dirty when any savable component
/// changes, and writes it out at most once per SaveDelay seconds from Update.
/// </summary>
public class GameSaver : MonoBehaviour
{
    private const string GameStateCategory = "Game";
    private const string GameStateName = "World";
    private const float SaveDelay = 1.0f;

    public SavableComponent savableComponent;

    private bool needsSave;
    // the deserialized form of the save data that's kept up to date, this is the cached in memory data so we don't have to reload repeatedly
    private Dictionary<string, object> data;

    // only save at most once per second
    float lastSaveTime;

    public delegate void LoadStatusHandler();
    public event LoadStatusHandler LoadStarted;
    public event LoadStatusHandler LoadFinished;

    public static GameSaver Instance { get; private set; }

    /// <summary>
    /// Clears the cached data first so Update stops writing the old world while the file is being
    /// moved aside; a missing save file throws here and is only logged, so a first-ever new game
    /// still proceeds.
    /// </summary>
    public static void StartNewGame()
    {
        // do nothing with the existing save data, throw the old stuff away and
        // start with a save data new
        Instance.data = null;

        // move it aside
        try
        {
            GameState.PutAsideSaveFile(GameStateCategory, GameStateName);
        }
        catch (Exception err)
        {
            Debug.LogException(err);
        }

        // go to the start of the intro
        Intro.ResetIntro();
        SceneManager.Instance.LoadScene(SceneManager.Scene.Studio);
    }

    void Awake()
    {
        // Set in Awake so StartNewGame and other scripts can reach it before any Start runs; a
        // second GameSaver would replace this reference.
        Instance = this;
    }

    void Start()
    {
        // Only raises a flag; the actual write is deferred to Update so bursts of changes collapse
        // into one save.
        savableComponent.SaveNeeded += ((ISavableComponent component) =>
        {
            needsSave = true;
        });

        SceneManager.Instance.LoadGame += Initialize;
    }

    /// <summary>
    /// Runs when the scene manager signals a game load; on any load error data is left null, which
    /// keeps Update from ever saving over the unreadable file.
    /// </summary>
    void Initialize()
    {
        if (LoadStarted != null)
        {
            LoadStarted();
        }

        print("Loading");

        try
        {
            // load existing state in the form of a deserialized dictionary of a json object
            // from the disk
            data = GameState.LoadSaveState(GameStateCategory, GameStateName);
        }
        catch (Exception err)
        {
            ErrorMenu.Instance.ShowError("Error loading savegame, exiting to avoid\nlosing progress. If possible, email\n\"world.fract\" to savehelp@support.example\nfor assistance.", () => { Application.Quit(); }, true);

            Debug.LogError("Error loading savegame, exiting to avoid losing progress:\n" + err.Message + err.StackTrace);
            data = null;
            return;
        }

        // A missing save file yields null from LoadSaveState, which here means a fresh game with
        // an empty root object.
        if (data == null)
        {
            data = new Dictionary<string, object>();
        }

        // check that the game that originally saved this file is new enough for the save data
        // used by this game for all features to work properly
        if (data.ContainsKey("minVersion") && Version.IsValid(data["minVersion"] as string))
        {
            // Rejects files whose minVersion is above 1.0.0, e.g. minVersion "1.2.0" compares
            // greater and quits; files without a valid minVersion are loaded as is.
            if (Version.Compare(data["minVersion"] as string, Version.VersionString) > 0)
            {
                ErrorMenu.Instance.ShowError("You are using a version of FRACT OSC that\nis too old for the savegame you are trying\nto load. Exiting to avoid losing progress.", () => { Application.Quit(); }, false);
                Debug.LogError("Can't load new savegame: requires " + data["minVersion"] as string + " we are 1.0.0");

                // this save data is not valid for this game, throw it away
                data = null;

                return;
            }
        }

        // Components serialize into the "Content" sub-object, keeping version keys separate from
        // game data at the root.
        if (!data.ContainsKey("Content"))
        {
            data["Content"] = new Dictionary<string, object>();
        }

        try
        {
            // Loading mode: components read their values out of the cached Content dictionary.
            savableComponent.SaveLoad(new Serializer(true, (Dictionary<string, object>)data["Content"]));
        }
        catch (Exception err)
        {
            ErrorMenu.Instance.ShowError("Error loading savegame, exiting to avoid\nlosing progress. If possible, email\n\"world.fract\" to savehelp@support.example\nfor assistance.", () => { Application.Quit(); }, true);

            Debug.LogError("Error loading savegame, exiting to avoid losing progress:\n" + err.Message + err.StackTrace);
            data = null;
            return;
        }

        if (LoadFinished != null)
        {
            LoadFinished();
        }
    }

    void Update()
    {
        // Requires loaded data; with SaveDelay 1.0, a change at 3.4s after a save at 3.0s waits
        // until Time.time passes 4.0.
        if (data != null && needsSave && Time.time > (lastSaveTime + SaveDelay))
        {
            lastSaveTime = Time.time;

            // Cleared before serializing so a change raised during SaveLoad marks another save
            // instead of being lost.
            needsSave = false;

            print("Saving");
            // Saving mode writes current component state into the same cached Content dictionary
            // that was loaded, so unknown keys from the file are kept.
            savableComponent.SaveLoad(new Serializer(false, (Dictionary<string, object>)data["Content"]));

            // make sure save data declares its version and required minimum version
            data["version"] = Version.VersionString;
            data["minVersion"] = Version.SaveVersionString;

            // is saving allowed
            if (doSave)
            {
                // Starts a background write; the file on disk is updated later, not by the time
                // this returns.
                GameState.WriteSaveState(GameStateCategory, GameStateName, data);
            }
        }
    }

    void OnApplicationQuit()
    {
        // Blocks until the background write finishes so quitting does not cut a save off half-way.
        GameState.WaitForPendingWrite();
    }

    bool doSave = true;
}
