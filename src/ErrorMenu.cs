/*
 * Queues error messages and shows them one at a time in a single menu. ShowError appends to the
 * queue and starts ErrorCoroutine only if it is not already running. The coroutine pops each
 * error, waits for it to be dismissed, runs its callback and repeats until the queue is empty.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ErrorMenu : MonoBehaviour
{
    class ErrorSpec
    {
        public string ErrorMessage { get; set; }
        public System.Action OnExit { get; set; }
        public float LockTime { get; set; }
        public bool ShowSaveFolder { get; set; }
    }

    public Menu thisMenu;
    public MenuWidgetSpawner okButton;
    public TextMesh textMesh;
    public Interpolator openSaveFolderShowingInterpolator;
    
    private List<ErrorSpec> queuedErrors = new List<ErrorSpec>();

    public static ErrorMenu Instance { get; private set; }

    void Awake()
    {
        Instance = this;
    }
    
    public void ShowError(string errorMessage, System.Action onExit = null, bool showSaveFolder = false)
    {
        Debug.Log("Queued error display: " + errorMessage);

        // LockTime is always 1 second here, so every error keeps its OK button disabled for one
        // second.
        queuedErrors.Add(new ErrorSpec { ErrorMessage = errorMessage, OnExit = onExit, LockTime = 1f, ShowSaveFolder = showSaveFolder });
        // An error queued while the coroutine runs is picked up by its while loop, so a second
        // coroutine is never started.
        if (!coroutineRunning)
            StartCoroutine(ErrorCoroutine());
    }

    bool coroutineRunning = false;
    public IEnumerator ErrorCoroutine()
    {
        coroutineRunning = true;

        while (queuedErrors.Count != 0)
        {
            // Errors wait until the intro has been shown, but only when an Intro instance exists.
            while (Intro.Instance != null && !Intro.AlreadyShown)
                yield return null;

            var error = queuedErrors[0];
            queuedErrors.RemoveAt(0);
            textMesh.text = error.ErrorMessage;
            openSaveFolderShowingInterpolator.MoveTo(error.ShowSaveFolder ? 1 : 0);
            MenuManager.PushMenu(thisMenu);

            // The menu stays locked and the OK button unclickable for LockTime seconds, which
            // keeps a held click from dismissing the error at once.
            if (error.LockTime > 0)
            {
                thisMenu.Locked = true;
                okButton.ClickableInterpolator.WarpTo(0.0f);
                yield return new WaitForSeconds(error.LockTime);
                okButton.ClickableInterpolator.MoveTo(1.0f);
                thisMenu.Locked = false;
            }

            // The callback waits until the menu has fully faded out (value 0), not just until it
            // is asked to close.
            while (thisMenu.showingInterpolator.Value != 0)
                yield return null;

            if (error.OnExit != null)
                error.OnExit();

            // A short gap keeps consecutive errors from replacing each other within the same
            // frame.
            yield return new WaitForSeconds(0.2f);
        }

        coroutineRunning = false;
    }
}
