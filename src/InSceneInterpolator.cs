using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Interpolate based on whether the current game scene is the given one.
/// </summary>
public class InSceneInterpolator : MonoBehaviour
{
    public SceneManager.Scene scene;

    public List<Interpolator> inSceneInterpolators; // going to this scene, change to 1

    public List<Interpolator> notInSceneInterpolators; // going to this scene, change to 0

    private void Start()
    {
        // Checked only once at Start, and the values are warped, not eased, so the outputs show no
        // transition.
        bool inScene = (SceneManager.Instance.CurrentScene == scene);
        foreach (Interpolator i in inSceneInterpolators)
        {
            i.WarpTo(inScene ? 1 : 0);
        }
        foreach (Interpolator i in notInSceneInterpolators)
        {
            i.WarpTo(inScene ? 0 : 1);
        }
    }
}
