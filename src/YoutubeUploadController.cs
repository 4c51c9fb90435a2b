/*
 * Runs an external uploader executable on a background thread for YouTube account and upload
 * commands. Every command goes through RunProcess, which kills any previous process, starts the
 * new one, feeds each stdout line to a callback and passes the exit code and stderr text to a
 * finished action. UserName is filled from userinfo or login output and Progress from upload
 * output, both on the worker thread.
 */
using System;
using System.Diagnostics;
using System.Threading;
using System.IO;

using Debug = UnityEngine.Debug;

public static class YoutubeUploadController
{
    public static string UserName { get; private set; }
    public static float Progress { get; private set; }
    
    static string secretsPath;
    static volatile Process process;
    static string uploaderPath = null;

    static void InitPaths()
    {
        // Skips work once uploaderPath is set; on an unknown platform it stays null, so the lookup
        // and error repeat on each call.
        if (uploaderPath != null)
            return;

        string relativePath = null;
        switch (UnityEngine.Application.platform)
        {
            case UnityEngine.RuntimePlatform.OSXEditor:
            case UnityEngine.RuntimePlatform.OSXPlayer:
                relativePath = "YoutubeUploader/YoutubeUploader-osx";
                break;
            case UnityEngine.RuntimePlatform.WindowsEditor:
            case UnityEngine.RuntimePlatform.WindowsPlayer:
                relativePath = "YoutubeUploader/YoutubeUploader-win.exe";
                break;
            default:
                Debug.LogError("Unknown platform");
                break;
        }

        uploaderPath = relativePath == null ? null : Path.Combine(UnityEngine.Application.streamingAssetsPath, relativePath);
        secretsPath = Path.Combine(GameState.SavePath, "private_youtube_token.json");
    }

    /// <summary>
    /// Stderr is logged as info on exit code 0 and as an error otherwise, so the uploader's
    /// messages appear either way.
    /// </summary>
    static void DefaultFinishedAction(int code, string stderr)
    {
        if (code == 0)
            Debug.Log(stderr);
        else
            Debug.LogError(stderr);
    }

    static void UserNameOutputHandler(string line)
    {
        if (line == string.Empty)
            UserName = null;
        else
            UserName = line;
    }

    public static void Init()
    {
        InitPaths();

        // Skips the user info query while a process is running, so Init does not kill it.
        if (process == null)
        {
            RunProcess(new string[] { "userinfo", secretsPath }
                , UserNameOutputHandler
                , DefaultFinishedAction);
        }
    }

    public static void LogIn()
    {
        InitPaths();

        RunProcess(new string[] { "login", secretsPath }
            , UserNameOutputHandler
            , DefaultFinishedAction);
    }

    public static void LogOut()
    {
        InitPaths();
        // Cleared at once, before the logout process finishes, and the process output is ignored.
        UserName = null;

        RunProcess(new string[] { "logout", secretsPath }
            , (string a) => { }
            , DefaultFinishedAction);
    }

    public static void Upload(string filename, string title, string description, bool unlisted, Action<bool, string> finishedAction)
    {
        InitPaths();
        // Reset before the start; the finished action sets it to 1 whatever the exit code.
        Progress = 0;

        RunProcess(new string[] { "upload", secretsPath, filename, title, description, (unlisted ? "unlisted" : "listed") }
            , (string line) =>
            {
                // Each stdout line is expected to be a number with a dot, whatever the locale; a
                // bad line throws on the reader thread.
                Progress = float.Parse(line, System.Globalization.CultureInfo.InvariantCulture);
            }
            , (int code, string stderr) =>
            {
                Progress = 1f;
                finishedAction(code == 0, stderr);
            });
    }

    static void RunProcess(string[] args, Action<string> outputCallback, Action<int, string> finishedAction)
    {
        // Only one uploader process is tracked, so a new command kills the previous one.
        if(process != null)
        {
            Debug.LogWarning("killing old youtube process");
            try
            {
                process.Kill();
            }
            catch (Exception exception)
            {
                Debug.LogException(exception);
            }
        }

        // The field is set here, on the calling thread, so a following call sees and kills this
        // process even before its thread runs.
        Process newProcess = process = new Process();

        InitPaths();
        
        Thread thread = new Thread(new ThreadStart(() =>
        {
            // Captured when the thread is made, so a newer process replacing the field does not get
            // started, cleared or disposed by this thread.
            var currentProcess = newProcess;

            try
            {
                currentProcess.StartInfo = new ProcessStartInfo(uploaderPath, ProcessHelper.EscapeArgs(args))
                {
                    UseShellExecute = false,
                    RedirectStandardOutput = true,
                    RedirectStandardError = true,
                    CreateNoWindow = true,
                    WorkingDirectory = Path.GetDirectoryName(uploaderPath)
                };

                currentProcess.Start();

                // Asynchronous reading starts only with BeginOutputReadLine, so attaching the
                // handler after Start loses no lines.
                currentProcess.OutputDataReceived += (_, data) =>
                {
                    if (data.Data != null && outputCallback != null)
                        outputCallback(data.Data);
                };

                currentProcess.BeginOutputReadLine();

                // Stderr is read synchronously while stdout is read asynchronously, so neither
                // pipe can fill up and block the child process.
                string stderr = currentProcess.StandardError.ReadToEnd();
                currentProcess.WaitForExit();

                finishedAction(currentProcess.ExitCode, stderr);
            }
            catch (Exception exception)
            {
                // Start or wait failures, such as a missing executable, reach the finished action
                // as code -1 with the exception text.
                finishedAction(-1, exception.ToString());
            }
            finally
            {
                // Clears the field only if no newer process has replaced it.
                if (currentProcess == process)
                    process = null;

                currentProcess.Dispose();
            }
        }));

        thread.Start();
    }
}
