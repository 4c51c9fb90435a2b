/*
 * One-button notice over a centred background, faded by an Interpolator added in Start. Clicking
 * the continue button, placed 40 pixels below centre, sets confirmed only while the dialog is not
 * fading out; nothing here resets it.
 */
using UnityEngine;

public class NotificationDialog : MonoBehaviour
{
    public Texture background;
    public GUIStyle continueButton;

    public bool confirmed = false;

    public Interpolator alpha = null;

    private Vector2 offset = new Vector2( 0, 40 );

    void Start() 
    {
        alpha = gameObject.AddComponent<Interpolator>();
        alpha.time = 0.1f;
    }

    void OnGUI() 
    {
        // don't bother still totally transparent
        if (alpha.Value == 0)
            return;
        
        GUI.color = new Color( 1f, 1f, 1f, alpha.Value );

        float width = continueButton.normal.background.width;
        float height = continueButton.normal.background.height;
        
        MenuUtils.DrawCentered( background );
        
        if(GUI.Button( MenuUtils.CenteredRect(width, height, MenuUtils.Center() + offset), GUIContent.none, continueButton )
            && alpha.TargetValue != 0f)
            confirmed = true;
    }
}
