/*
 * Helpers for immediate-mode GUI placed around a centre point, by default the screen centre.
 * CenteredRect puts a rectangle's midpoint on that point; for example, a 100 by 40 rect at (400,
 * 300) spans x 350 to 450 and y 280 to 320. Button and toggle sizes come from the style's normal
 * background texture.
 */
using UnityEngine;

public class MenuUtils
{
    public static Vector2 Center() {
        // Integer division, so odd screen sizes round down.
        return new Vector2(Screen.width/2, Screen.height/2);
    }

    public static Rect CenteredRect(float width, float height) {
        return CenteredRect(width, height, Center());
    }

    public static Rect CenteredRect(float width, float height, Vector2 center) {
        return new Rect(center.x - width * 0.5f, center.y - height * 0.5f, width, height);
    }

    public static void DrawCentered(Texture image) {
        DrawCentered(image, Center());
    }

    public static void DrawCentered(Texture image, Vector2 center) {
        GUI.DrawTexture(CenteredRect(image.width, image.height, center), image);
    }

    public static bool CenteredButton(GUIStyle style, Vector2 center) {
        Texture image = style.normal.background;
        return GUI.Button(CenteredRect(image.width, image.height, center), GUIContent.none, style);
    }

    public static bool CenteredToggle(GUIStyle style, Vector2 center, bool value) {
        Texture image = style.normal.background;
        return GUI.Toggle(CenteredRect(image.width, image.height, center), value, GUIContent.none, style);
    }
}
