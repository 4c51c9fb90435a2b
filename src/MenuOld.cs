/*
 * Base for menus on the menu stack, drawn with an alpha value for fading.
 */
using UnityEngine;

public abstract class MenuOld : MonoBehaviour
{
    public abstract void DrawGUI( float alpha );
}
