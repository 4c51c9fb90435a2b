/*
 * Keeps the object at the point of segment AB nearest the main camera. t projects the camera onto
 * AB and is clamped to 0..1, so the object stops at either end.
 */
using UnityEngine;


public class FollowPlayerAlongLine : MonoBehaviour
{
    public Transform pointA;
    public Transform pointB;

    void LateUpdate()
    {
        Vector3 a = pointA.transform.position;
        Vector3 ab = pointB.transform.position - a;

        Vector3 position = Camera.main.transform.position;

        float t = Vector3.Dot(position - a, ab) / Vector3.Dot(ab, ab);
        transform.position = a + Mathf.Clamp01(t) * ab;
    }
}
