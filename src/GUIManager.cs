/*
 * Keeps a static stack of old-style menus and draws only the top one each GUI pass, with a
 * software mouse cursor over it. Pushing onto an empty stack freezes the cursor and unlocks the
 * mouse, and popping the last menu reverses that. The Menu button opens defaultMenu only when no
 * menu is open.
 */
using UnityEngine;
using System.Collections.Generic;

public class GUIManager : MonoBehaviour
{
    static List<MenuOld> menuStack;

    public Texture mouseCursor;

    public MenuOld defaultMenu;

    public static bool StackEmpty { get { return menuStack.Count == 0; } }

    public static void PushMenu( MenuOld menu )
    {
        Assert.NonNull( menu );
        if ( StackEmpty )
        {
            Cursor.SetFrozen( true );
            Screen.lockCursor = false;
        }
        menuStack.Add( menu );
    }

    public static void PopMenu( MenuOld menu )
    {
        // Pops must come in stack order, so the caller passes the menu it expects to be on top.
        Assert.Condition( menu == menuStack[ menuStack.Count - 1 ] );
        menuStack.RemoveAt( menuStack.Count - 1 );
        if ( StackEmpty )
        {
            // re-enable the cursor if we're no longer in a menu
            Screen.lockCursor = true;
            Cursor.SetFrozen( false );
        }
    }

    void Awake()
    {
        menuStack = new List<MenuOld>();
    }

    void Update()
    {
        if ( Input.GetButtonDown( "Menu" ) && StackEmpty )
        {
            if ( defaultMenu != null )
                PushMenu( defaultMenu );
        }
    }

    void OnGUI()
    {
        if ( menuStack.Count > 0 )
        {
            menuStack[ menuStack.Count - 1 ].DrawGUI( 1f );

            Vector2 cursor = Event.current.mousePosition;
            GUI.DrawTexture( new Rect( cursor.x, cursor.y, mouseCursor.width, mouseCursor.height ), mouseCursor );
        }
    }
}
