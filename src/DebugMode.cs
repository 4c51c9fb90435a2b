/*
 * Holds a global debug flag that flips when Backspace is pressed while Period and 1 are held. When
 * the flag is on, OnGUI draws a panel with the average frame time of the last ten frames, an
 * optional overlay of synth node signals at their screen positions, and whatever DebugGUI
 * subscribers draw. Awake sets Instance, so other scripts can subscribe from Start. Holding F6
 * shows the camera position whether or not the flag is on.
 */
using UnityEngine;

public class DebugMode : MonoBehaviour
{
    /// <summary>
    /// Static, so IsOn and IsFlying answer without an instance; only the key chord in Update
    /// changes it.
    /// </summary>
    private static bool on = false;

    public static DebugMode Instance { get; private set; }

    public delegate void DebugGUIHandler();
    public event DebugGUIHandler DebugGUI;

    public GUISkin debugSkin;

    public Interpolator onDebugMode;

    public static bool IsOn()
    {
        return on;
    }

    public static bool IsFlying()
    {
        return on && Input.GetKey("r");
    }

    void Awake()
    {
        Instance = this;
    }

    void Update()
    {
        if (Input.GetKey(KeyCode.Period) && Input.GetKeyDown(KeyCode.Backspace) && Input.GetKey(KeyCode.Alpha1))
        {
            on = !on;
            onDebugMode.MoveTo(on ? 1 : 0);
        }

        // Ring buffer of the last ten frame durations; the index wraps from 9 back to 0.
        frameTimes[frameIndex] = Time.deltaTime;
        frameIndex = (frameIndex + 1) % frameTimes.Length;
    }

    private float[] frameTimes = new float[10];
    private int frameIndex = 0;

    private bool showSynthNodes = false;
    private SynthNode[] synthNodes;

    void OnGUI()
    {
        if (Input.GetKey(KeyCode.F6))
            GUILayout.Label(Camera.main.transform.position.ToString(), "box");

        if (!IsOn())
            return;

        GUI.skin = debugSkin;

        GUILayout.BeginVertical(GUILayout.Width(400));

        GUI.contentColor = Color.red;
        GUI.backgroundColor = Color.black;
        GUILayout.Label("DEBUG MODE ENABLED", "box");
        GUI.contentColor = Color.white;
        GUI.backgroundColor = Color.white;

        GUILayout.BeginVertical("box");
        float accumulatedTime = 0.0f;

        for (int i = 0; i < frameTimes.Length; ++i)
            accumulatedTime += frameTimes[i];

        // Averages all ten slots, including slots not yet written in the first frames. For
        // example, ten frames of 0.02 s give 0.02 and 50 fps.
        float averageTime = accumulatedTime / frameTimes.Length;
        GUILayout.Label("Frame time: " + averageTime + " (" + (1.0f / averageTime) + " fps)");
        GUILayout.EndVertical();

        GUILayout.BeginVertical("box");
        showSynthNodes = GUILayout.Toggle(showSynthNodes, "show synth nodes");
        GUILayout.EndVertical();

        if (showSynthNodes)
            ShowSynthNodes();

        if (DebugGUI != null)
            DebugGUI();

        GUILayout.EndVertical();
    }

    void ShowSynthNodes()
    {
        // The node list is found on the first display and then cached, so nodes created later are
        // not shown.
        if (synthNodes == null)
            synthNodes = (SynthNode[])FindObjectsOfType(typeof(SynthNode));

        foreach (SynthNode synthNode in synthNodes)
        {
            Vector3 windowPosition = Camera.main.WorldToScreenPoint(synthNode.transform.position);

            // Positive z means the node is in front of the camera; nodes behind it are skipped.
            if (windowPosition.z > 0)
            {
                SynthParams signal = synthNode.GetOutputSignal();
                SynthPuzzleNetwork network = synthNode.GetNetwork();
                string tag = "?";
                
                // The tag is the node's index within its network, or "?" when the node has no
                // network.
                if (network != null) tag = "" + network.GetNodeIndex(synthNode);
                
                string label = tag + "(" + signal.midiNote + ", " + signal.waveShape + ", " + signal.amplitude + ", " + signal.distortion + ")";

                float x = windowPosition.x;
                // Screen coordinates have y pointing up while GUI rects have y pointing down,
                // hence the flip.
                float y = Screen.height - windowPosition.y;

                // The label is drawn four times in black, each offset by one pixel, and then once
                // in white on top, which gives an outline that reads on any background.
                GUI.contentColor = Color.black;
                GUI.Label(new Rect(x + 1, y, 256, 128), label);
                GUI.Label(new Rect(x - 1, y, 256, 128), label);
                GUI.Label(new Rect(x, y + 1, 256, 128), label);
                GUI.Label(new Rect(x, y - 1, 256, 128), label);

                GUI.contentColor = Color.white;
                GUI.Label(new Rect(x, y, 256, 128), label);
            }
        }
    }
}
