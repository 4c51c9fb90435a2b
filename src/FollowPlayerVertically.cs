/*
 * Each LateUpdate sets the object's local height to the main camera's height, clamped to
 * minY..maxY.
 */
using UnityEngine;

public class FollowPlayerVertically : MonoBehaviour
{
    public float minY = float.NegativeInfinity;
    public float maxY = float.PositiveInfinity;

    void LateUpdate()
    {
        float cameraY;

        // The camera's height is taken in the parent's space, because localPosition is expressed
        // in that space.
        if (transform.parent == null)
            cameraY = Camera.main.transform.position.y;
        else
            cameraY = transform.parent.InverseTransformPoint(Camera.main.transform.position).y;

        Vector3 localPos = transform.localPosition;
        localPos.y = Mathf.Clamp(cameraY, minY, maxY);
        transform.localPosition = localPos;
    }
}
