/*
 * Menu widget whose SetText writes the label into its TextMesh.
 */
using UnityEngine;

public class MenuButton : MenuWidget
{
    public TextMesh textMesh;

    public override void SetText(string text)
    {
        textMesh.text = text;
    }
}
