/*
 * Draws a centred background and a spinner that makes one full turn per second around the screen
 * centre plus pivotOffset, faded by an Interpolator made in Start. The GUI matrix is saved before
 * rotating and restored afterwards, so only the spinner is rotated.
 */
using UnityEngine;

public class LoadDialog : MonoBehaviour
{
    public Texture background;
    public Texture spinner;

    public Vector2 pivotOffset;

    public Interpolator alpha = null;

    private float angle;

    void Start() 
    {
        alpha = gameObject.AddComponent<Interpolator>();
        alpha.time = 0.1f;
    }

    void Update()
    {
        angle += Time.deltaTime * 360;
    }

    void OnGUI() 
    {
        if (alpha.Value == 0)
            return;
        
        GUI.color = new Color(1f, 1f, 1f, alpha.Value);
        
        Vector2 pivot = new Vector2 (Screen.width / 2, Screen.height / 2) + pivotOffset;
        
        MenuUtils.DrawCentered( background );

        // save matrix
        Matrix4x4 matrix = GUI.matrix;
        
        // do
        GUIUtility.RotateAroundPivot(angle, pivot);
        MenuUtils.DrawCentered( spinner, pivot );
        
        // restore
        GUI.matrix = matrix;
    }
}
