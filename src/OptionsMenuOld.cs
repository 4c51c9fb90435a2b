/*
 * Options menu for the menu stack, drawn only while alpha is above zero. Its buttons pop the menu,
 * quit, respawn the player and then pop, or load the Studio or world2 scene. Each scene button is
 * hidden while that scene is already loaded.
 */
using UnityEngine;

public class OptionsMenuOld : MenuOld
{
    public Texture background;

    public GUIStyle returnStyle;
    public GUIStyle exitStyle;
    public GUIStyle invertStyle;
    public GUIStyle resetStyle;
    public GUIStyle toStudioStyle;
    public GUIStyle toWorldStyle;

    public override void DrawGUI( float alpha )
    {
        if ( alpha > 0f )
        {
            MenuUtils.DrawCentered( background );

            // Offsets are in pixels from the screen centre: return and exit sit 180 to the left
            // and right on the lower row.
            if ( MenuUtils.CenteredButton( returnStyle, MenuUtils.Center() + new Vector2( -180, 154 ) ) )
                GUIManager.PopMenu( this );

            if ( MenuUtils.CenteredButton( exitStyle, MenuUtils.Center() + new Vector2( 180, 154 ) ) )
                Application.Quit();

            if ( MenuUtils.CenteredButton( resetStyle, MenuUtils.Center() + new Vector2( 283, 76 ) ) )
            {
                Player.Get().RespawnInstantly();
                GUIManager.PopMenu( this );
            }

            if ( Application.loadedLevelName != "Studio" && MenuUtils.CenteredButton( toStudioStyle, MenuUtils.Center() + new Vector2( 0, -251 ) ) )
                Application.LoadLevel( "Studio" );

            if ( Application.loadedLevelName != "world2" && MenuUtils.CenteredButton( toWorldStyle, MenuUtils.Center() + new Vector2( 0, 251 ) ) )
                Application.LoadLevel( "world2" );
        }
    }
}
