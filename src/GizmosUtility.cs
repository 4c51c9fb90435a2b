/*
 * Draws a solid gizmo for a collider. Box and sphere colliders are drawn in the collider's local
 * space; any other type is drawn as a darkened world-space bounds box. Gizmos.matrix is restored
 * afterwards, so later gizmo drawing by the caller is unaffected.
 */
using UnityEngine;

public class GizmosUtility
{
    public static void DrawCollider(Collider collider)
    {
        BoxCollider boxCollider = collider as BoxCollider;
        SphereCollider sphereCollider = collider as SphereCollider;

        Matrix4x4 oldMatrixValue = Gizmos.matrix;

        if (boxCollider != null)
        {
            Gizmos.matrix = collider.transform.localToWorldMatrix;
            Gizmos.DrawCube(boxCollider.center, boxCollider.size);
        }
        else if (sphereCollider != null)
        {
            Gizmos.matrix = collider.transform.localToWorldMatrix;
            Gizmos.DrawSphere(sphereCollider.center, sphereCollider.radius);
        }
        else
        {
            // fallback draw
            Color col = Gizmos.color;
            // Multiplying by 0.25 darkens RGB to a quarter and keeps alpha unchanged, which marks
            // the bounds box as only approximate.
            Gizmos.color = col * new Color(0.25f, 0.25f, 0.25f, 1.0f);
            Gizmos.DrawCube(collider.bounds.center, collider.bounds.size);
            Gizmos.color = col;
        }

        Gizmos.matrix = oldMatrixValue;
    }
}
