/*
 * A centred 200 by 150 box with a message and Cancel and Ok buttons, drawn by the menu stack.
 * Either button pops this menu, destroys the component and then invokes the matching optional
 * callback.
 */
using UnityEngine;
using System;

public class ConfirmationMenu : MenuOld
{
    public delegate void Action();

    public string message;

    public Action confirmAction;
    public Action cancelAction;

    public override void DrawGUI( float alpha )
    {
        GUILayout.BeginArea( new Rect( Screen.width/2 - 100, Screen.height/2 - 75, 200, 150 ) );
        GUILayout.BeginVertical( "box");
        GUILayout.Label(message);
        GUILayout.BeginHorizontal();
        // Clicks count only at full alpha, so a menu that is still fading ignores them.
        if ( GUILayout.Button( "Cancel" ) && alpha == 1 )
        {
            GUIManager.PopMenu( this );
            Destroy( this );

            if ( cancelAction != null )
                cancelAction();
        }
        if (GUILayout.Button("Ok") && alpha == 1 )
        {
            GUIManager.PopMenu( this );
            Destroy( this );

            if (confirmAction != null)
                confirmAction();
        }
        GUILayout.EndHorizontal();
        GUILayout.EndVertical();
        GUILayout.EndArea();
    }
}
