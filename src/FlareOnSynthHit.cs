/*
 * Raises the white overlay on a synth hit, by 0.03 plus 0.04 per unit of amplitude, and clears it
 * on release.
 */
using UnityEngine;

public class FlareOnSynthHit : MonoBehaviour 
{
    void OnSynthObstacleHit( SynthParams param )
    {
        EffectsManager.Get().WhiteInterpolator.MoveTo(0.03f + 0.04f * param.amplitude);
    }

    void OnSynthObstacleRelease()
    {
        EffectsManager.Get().WhiteInterpolator.MoveTo(0f);
    }
}
