/*
 * Keeps a static rolling log of at most 40 lines and draws it inside the debug-mode panel while
 * its toggle is on. Print splits each message into lines and runs under the type's lock, so calls
 * made at the same moment are serialized. Start subscribes ShowConsole to
 * DebugMode.Instance.DebugGUI and OnDestroy removes it. Because of this, DebugMode's Awake must
 * have set Instance before Start runs.
 */
using UnityEngine;
using System.Collections.Generic;

public class DebugConsole : MonoBehaviour
{
    private static List<string> consoleMessages = new List<string>();

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
    public static void Print(string message)
    {
        foreach (string lineSeparatedMessage in message.Split('\n'))
        {
            // Drops the oldest line before each add. For example, a 3-line message written into a
            // full log of 40 evicts 3 lines and the count stays at 40.
            if (consoleMessages.Count >= 40)
                consoleMessages.RemoveAt(0);

            consoleMessages.Add(lineSeparatedMessage);
        }
    }

    private bool showConsole = false;

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
    void Start()
    {
        DebugMode.Instance.DebugGUI += ShowConsole;        
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
    void OnDestroy()
    {
        DebugMode.Instance.DebugGUI -= ShowConsole;
    }

    /// <summary>
    /// Synchronized here locks this instance, so the messages are read under the type's lock, which
    /// Print takes.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
    void ShowConsole()
    {
        GUILayout.BeginVertical("box");

        // The assignment inside the condition stores the toggle's new state and tests it in the
        // same step.
        if (showConsole = GUILayout.Toggle(showConsole, "console"))
        {
            lock (typeof(DebugConsole))
            {
                for (int messageIndex = 0; messageIndex < consoleMessages.Count; ++messageIndex)
                {
                    GUILayout.Label(consoleMessages[messageIndex], GUILayout.Width(380));
                }
            }
        }

        GUILayout.EndVertical();
    }
}
