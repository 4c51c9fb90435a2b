/*
 * Shows a two-button choice over a centred background, faded by an Interpolator created in Start.
 * A click stores 0 or 1 in result, and that value then stays fixed because later clicks count only
 * while result is negative; clicks are also ignored while the dialog fades out.
 */
using UnityEngine;

public class ChoiceDialog : MonoBehaviour
{
    public Texture background;
    public GUIStyle firstChoice;
    public GUIStyle secondChoice;

    public Interpolator alpha = null;

    public int result = -1;

    private Vector2 firstOffset = new Vector2( -105, 40 );
    private Vector2 secondOffset = new Vector2( 105, 40 );

    void Start() 
    {
        alpha = gameObject.AddComponent<Interpolator>();
        alpha.time = 0.1f;
    }

    void OnGUI() 
    {
        // don't bother if we're mostly gone
        if (alpha.Value == 0)
            return;
        
        GUI.color = new Color( 1f, 1f, 1f, alpha.Value );
        
        // The button size comes from the first style's background texture and is used for both
        // buttons.
        float width = firstChoice.normal.background.width;
        float height = firstChoice.normal.background.height;
        
        MenuUtils.DrawCentered( background );
        
        if(GUI.Button( MenuUtils.CenteredRect(width, height, MenuUtils.Center() + firstOffset), GUIContent.none, firstChoice )
            && alpha.TargetValue != 0f && result < 0 )
                result = 0;

        if (GUI.Button(MenuUtils.CenteredRect(width, height, MenuUtils.Center() + secondOffset), GUIContent.none, secondChoice)
            && alpha.TargetValue != 0f && result < 0)
            result = 1;
    }
}
