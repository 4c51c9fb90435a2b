/*
 * Keeps JSON save files on disk. The save and progress directories are worked out once, from the
 * platform, the build type and the cloud-save setting. Paths are built from a category, a name and
 * a backup level, and every save file ends in ".fract". Loading falls back to one backup file.
 * Writing runs in the background: it writes a temp file, reads it back, then moves the previous
 * save into the backup slot. Only one write can be pending at a time, and load, put-aside and
 * write all wait for it before they touch any files.
 */
using System;
using System.IO;
using System.Collections.Generic;
using UnityEngine;
using JsonFx.Json;

public class GameState
{
    // cache the save path
    static string saveStatePath = null;
    /// <summary>
    /// This is the only member that computes the directories on first use; the GetPath overloads
    /// read the fields directly and need CalculateSaveStatePath to have run already.
    /// </summary>
    public static string SavePath
    {
        get
        {
            if (saveStatePath == null) CalculateSaveStatePath();
            return saveStatePath;
        }
    }

    /// <summary>
    /// Holds the directory for cloud-saved categories; it is the same as saveStatePath when cloud
    /// saving is off.
    /// </summary>
    static string progressSaveStatePath = null;
    static void CalculateSaveStatePath()
    {
        // Later calls return here, so the preset copy and directory creation below happen only
        // once per run.
        if (saveStatePath != null) return;

        // mac osx uses a specific folder
        if (!Debug.isDebugBuild && Application.platform == RuntimePlatform.OSXPlayer)
        {
            // Debug builds skip both platform folders and use SaveData in the current directory.
            saveStatePath = Path.Combine(System.Environment.GetEnvironmentVariable("HOME"), "Library/Application Support/FRACTOSC");
        }
        // windows uses %appdata%
        else if (!Debug.isDebugBuild && Application.platform == RuntimePlatform.WindowsPlayer)
        {
            saveStatePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "FRACTOSC");
        }
        // default to current directory
        else
        {
            saveStatePath = Path.Combine(Directory.GetCurrentDirectory(), "SaveData");
        }

        if (SteamManager.UsingCloudSave)
        {
            string gameBase = null;

            if (Application.platform == RuntimePlatform.WindowsPlayer)
            {
                // On Windows, Application.dataPath is the player's data folder, so ".." is the
                // folder the game is installed in.
                gameBase = Path.Combine(Application.dataPath, "..");
            }
            else if (Application.platform == RuntimePlatform.OSXPlayer)
            {
                // On macOS, dataPath is the Contents folder inside the app bundle, so "../.." is
                // the folder that holds the bundle.
                gameBase = Path.Combine(Application.dataPath, "../..");
            }
            else
            {
                Debug.LogError("We're supposed to be using steam cloud save but don't know the directory, guessing based on current directory");
                gameBase = Directory.GetCurrentDirectory();
            }

            // GetFullPath resolves the ".." parts into an absolute path.
            progressSaveStatePath = Path.GetFullPath(Path.Combine(gameBase, "steamcloud"));
        }
        else
        {
            progressSaveStatePath = saveStatePath;
        }

        Debug.Log("Using save directory: " + saveStatePath);
        Debug.Log("Using progress save directory: " + progressSaveStatePath);

        // small hack: copy the save presets into the save data directory
        string presets = Path.Combine(Application.streamingAssetsPath, "Presets");

        // These run after both directory fields are set, because GetPath reads them.
        CopyDirectoryContents(Path.Combine(presets, "Songs"), GetPath("Songs"));
        CopyDirectoryContents(Path.Combine(presets, "Synths"), GetPath("Synths"));

        // ensure that the recordings directory exists
        Directory.CreateDirectory(GetPath("Recordings"));
    }

    static void CopyDirectoryContents(string from, string to)
    {
        try
        {
            // The target directory is created even when the source folder is missing; any failure
            // is logged and not thrown.
            Directory.CreateDirectory(to);

            if (Directory.Exists(from))
            {
                foreach (string file in Directory.GetFiles(from))
                {
                    // This takes the last six characters, case-sensitive, so only files ending
                    // exactly in ".fract" are copied.
                    if (file.Substring(file.Length - 6) == ".fract")
                    {
                        // Overwrite is true, so a user file with the same name is replaced by the
                        // preset on each first path calculation.
                        File.Copy(file, Path.Combine(to, Path.GetFileName(file)), true);
                    }
                }
            }
        }
        catch (Exception err)
        {
            Debug.LogException(err);
        }
    }

    static bool IsCategoryCloudSaved(string category)
    {
        // Only the category "game", in any letter case, goes to the progress directory.
        return category.ToLower() == "game";
    }

    public static string GetPath(string category)
    {
        if (IsCategoryCloudSaved(category))
        {
            // Cloud categories also get a lowercase folder, for example "Game" gives
            // <progress>/game; other categories keep their case, as in <save>/Songs.
            return Path.Combine(progressSaveStatePath, category.ToLower());
        }
        else
        {
            return Path.Combine(saveStatePath, category);
        }
    }

    /// <summary>
    /// For example, ("Game", "World") gives &lt;progress&gt;/game/world.fract.
    /// </summary>
    static string GetPath(string category, string name)
    {
        if (IsCategoryCloudSaved(category))
        {
            // lowercase all cloud paths to fix a case-sensitivity related bug
            name = name.ToLower();
        }

        return Path.Combine(GetPath(category), name) + ".fract";
    }

    /// <summary>
    /// The backup level is added after the extension, so level 1 gives world.fract1. ListSaveStates
    /// therefore never lists backups, because they don't end in ".fract".
    /// </summary>
    static string GetPath(string category, string name, int backupLevel)
    {
        if (backupLevel == 0)
        {
            return GetPath(category, name);
        }
        else
        {
            return GetPath(category, name) + backupLevel;
        }
    }

    /// <summary>
    /// This counter keeps temp names unique when several are made within the same second.
    /// </summary>
    static int tempPathId = 0;

    static string MakeTempPath(string type)
    {
        // A tick is 100 ns, so dividing by 10,000,000 gives whole seconds. Names look like
        // "<seconds>_0_Game World" in the Temp category under saveStatePath.
        long timestamp = DateTime.Now.Ticks / 10000000L;

        return GetPath("Temp", timestamp + "_" + (tempPathId++) + "_" + type);
    }

    delegate string WriteSaveStateDelegate(string category, string name, Dictionary<string, object> saveData);

    /// <summary>
    /// This is the one write in progress, started with BeginInvoke on a thread-pool thread; it is
    /// null when no write is pending.
    /// </summary>
    static WriteSaveStateDelegate pendingWrite;
    static IAsyncResult pendingWriteResult;

    public static void WaitForPendingWrite()
    {
        if (pendingWrite != null)
        {
            // EndInvoke blocks until the write finishes and returns its log text, which is then
            // printed.
            DebugConsole.Print(pendingWrite.EndInvoke(pendingWriteResult));
            pendingWrite = null;
            pendingWriteResult = null;
        }
    }

    /// <summary>
    /// Returns file names without the extension. A missing directory gives an empty list, and an
    /// error is logged, returning whatever was collected so far.
    /// </summary>
    public static List<string> ListSaveStates(string category)
    {
        CalculateSaveStatePath();

        List<string> result = new List<string>();

        try
        {
            string categoryDir = GetPath(category);

            if (Directory.Exists(categoryDir))
            {
                foreach (string file in Directory.GetFiles(categoryDir))
                {
                    if (file.Substring(file.Length - 6) == ".fract")
                    {
                        result.Add(Path.GetFileNameWithoutExtension(file));
                    }
                }
            }
        }
        catch (Exception error)
        {
            Debug.LogError(error.ToString());
        }

        return result;
    }

    public static void PutAsideSaveFile(string category, string name)
    {
        Debug.Log("Putting aside savegame: " + category + " " + name);

        // This waits first so that a background write cannot recreate or rotate the file while it
        // is being moved.
        WaitForPendingWrite();

        // discard the real save game
        string timestr = DateTime.UtcNow.ToString("yyyyMMdd_HHmmss");
        // For example, world.fract becomes world_discarded_<yyyyMMdd_HHmmss>.fract, using UTC
        // time.
        string suffix = "_discarded_" + timestr;

        string saveDataPath = GetPath(category, name);
        string discardedPath = GetPath(category, name + suffix);


        string saveDataBackupPath = GetPath(category, name, 1);
        string discardedBackupPath = GetPath(category, name + suffix, 1);

        // Throws when there is no live save; the backup is moved only if it exists.
        if (!File.Exists(saveDataPath))
        {
            throw new Exception("Couldn't find savegame.");
        }

        Debug.Log("Moving '" + saveDataPath + "' to '" + discardedPath + "'.");
        File.Move(saveDataPath, discardedPath);

        if (File.Exists(saveDataBackupPath))
        {
            Debug.Log("Moving '" + saveDataBackupPath + "' to '" + discardedBackupPath + "'.");
            File.Move(saveDataBackupPath, discardedBackupPath);
        }
    }

    /// <summary>
    /// Returns null when the file is missing; read or JSON errors are thrown to the caller.
    /// </summary>
    static Dictionary<string, object> LoadSaveStateInternal(string category, string name, int backupLevel)
    {
        Dictionary<string, object> deserialized = null;

        string path = GetPath(category, name, backupLevel);

        // automatically return null if it doesn't exist
        if (!File.Exists(path))
        {
            Debug.Log("No savegame found (file does not exist)");
            return null;
        }

        using (StreamReader sr = new StreamReader(path))
        {
            JsonReader reader = new JsonReader();

            deserialized = reader.Read<Dictionary<string, object>>(sr);
        }

        return deserialized;
    }

    public static Dictionary<string, object> LoadSaveState(string category, string name)
    {
        CalculateSaveStatePath();
        // Waiting here means the read never sees a half-finished rotation from an earlier write.
        WaitForPendingWrite();

        Dictionary<string, object> output = null;

        Exception liveFileError = null;

        try
        {
            // If the live file is missing, output is just null; if it can't be read, the error is
            // kept for later.
            output = LoadSaveStateInternal(category, name, 0);
        }
        catch (Exception err)
        {
            // save the error to be thrown later if backup fails
            liveFileError = err;
            Debug.LogException(err);
        }


        // Outcomes: live file loads → returned. Live file and backup both missing → null, and the
        // caller starts fresh. Live file fails but the backup loads → backup used and a copy of
        // the broken file kept. Live file fails and no backup → the original error is thrown. The
        // backup read is not wrapped, so an error from it comes straight out.
        if (output == null)
        {
            Debug.Log("trying backup file");

            output = LoadSaveStateInternal(category, name, 1);

            // successfully recovered output from backup
            if (output != null)
            {
                // The message also shows when the live file was simply missing and a backup
                // existed.
                ErrorMenu.Instance.ShowError("Couldn't load save file, loaded backup instead.", null, false);

                // back up the current non-working file so it is still available to user
                string timestr = DateTime.UtcNow.ToString("yyyyMMdd_HHmmss");

                try
                {
                    string errorPath = GetPath(category, name, 0);

                    if (File.Exists(errorPath))
                    {
                        // Copy does not overwrite, and the timestamp has one-second resolution;
                        // any failure is logged below.
                        File.Copy(errorPath, GetPath(category, name + "_error_" + timestr));
                    }
                }
                catch (Exception err)
                {
                    Debug.Log("error backing up non-working save file");
                    Debug.LogException(err);
                    // don't rethrow error, allow the program to continue with our still valid output
                }
            }

            if (output == null)
            {
                if (liveFileError != null)
                {
                    Debug.LogError("couldn't recover by using backup");
                    // couldn't recover, throw original error
                    throw liveFileError;
                }
            }
        }

        return output;
    }

    /// <summary>
    /// Returns at once. A new write first waits for the previous one, so writes happen one at a
    /// time and in order.
    /// </summary>
    public static void WriteSaveState(string category, string name, Dictionary<string, object> saveData)
    {
        CalculateSaveStatePath();

        WaitForPendingWrite();

        pendingWrite = new WriteSaveStateDelegate(WriteSaveStateInternal);
        // The same dictionary object the caller holds is handed to the background thread.
        pendingWriteResult = pendingWrite.BeginInvoke(category, name, saveData, null, null);
    }

    /// <summary>
    /// Runs on the background thread. Each stage adds to a log string and returns early on failure,
    /// leaving the live save untouched until the final moves.
    /// </summary>
    static string WriteSaveStateInternal(string category, string name, Dictionary<string, object> saveData)
    {
        string result = string.Empty;

        // The Temp category is never cloud-saved, so temp files go under saveStatePath.
        string tempPath = MakeTempPath(category + " " + name);
        result += "Saving temporary file to \"" + tempPath + "\"\n";

        try
        {
            // make directories leading up to file if they don't exist
            Directory.CreateDirectory(Path.GetDirectoryName(tempPath));

            using (StreamWriter sw = new StreamWriter(tempPath, false))
            {
                JsonWriter writer = new JsonWriter();

                // JsonFx writes the whole dictionary as one JSON object.
                writer.Write(saveData, sw);
            }
        }
        catch (Exception err)
        {
            result += "Error saving: " + err.Message + err.StackTrace;
            return result;
        }

        // make sure the file was saved ok by trying to read it again
        result += "Saved temp file ok, reading back to make sure\n";

        try
        {
            // A failed read-back means the temp file never replaces the live save.
            using (StreamReader sr = new StreamReader(tempPath))
            {
                JsonReader reader = new JsonReader();
                // we throw away what we read back, but try at least so we know
                // if it saved correctly
                reader.Read<Dictionary<string, object>>(sr);
            }
        }
        catch (Exception err)
        {
            result += "Error reading back savegame: " + err.Message + err.StackTrace;
            return result;
        }


        // move into place
        result += "Read back ok, moving to final location";
        try
        {
            // Level 1 is the only backup kept.
            string newPath = GetPath(category, name);
            string oldPath = GetPath(category, name, 1);

            // make directories leading up to file if they don't exist
            Directory.CreateDirectory(Path.GetDirectoryName(newPath));

            // if we have an existing save, move it out of the way
            if (File.Exists(newPath))
            {
                // make it into a backup file
                // if we have an existing backup, delete it, we can't roll back past 1 anyway
                if (File.Exists(oldPath))
                {
                    // File.Move does not replace an existing file, so the old backup must be
                    // deleted first.
                    File.Delete(oldPath);
                }
                // If the move of the temp file below then fails, the live path is empty but the
                // backup holds the previous save, which LoadSaveState falls back to.
                File.Move(newPath, oldPath);
            }

            // move the new file into position
            File.Move(tempPath, newPath);
        }
        catch (Exception err)
        {
            result += "Error moving savegame into place: " + err.Message + err.StackTrace;
            return result;
        }

        result += "Save successful\n";

        return result;
    }
}
