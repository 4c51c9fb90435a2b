/*
 * Returns an equilateral triangle with side length 1, centred on the origin with one vertex
 * pointing up. It is built once and cached, and the same array goes to every caller, so changing
 * it changes it for all.
 */
using UnityEngine;
public class Geometry
{
    private static Vector2[] unitTriangle;

    public static Vector2 UnitVectorFromAngle(float angle)
    {
        return new Vector2(Mathf.Cos(angle), Mathf.Sin(angle));
    }

    public static Vector2[] UnitTriangle()
    {
        if (unitTriangle == null)
        {
            unitTriangle = new Vector2[3];
            // tan(π/6) ≈ 0.577 is the circumradius of a triangle whose side is 1.
            float radius = Mathf.Tan(Mathf.PI / 6.0f);

            for (int i = 0; i < unitTriangle.Length; ++i)
            {
                float angle = Mathf.PI / 2.0f + (2 * Mathf.PI / 3.0f) * i; // points towards top
                unitTriangle[i] = UnitVectorFromAngle(angle) * radius;
            }
        }

        return unitTriangle;
    }
}
