/*
 * Replaces itself in Awake with an instance of prefab. With spawnAsChild the instance becomes a
 * child at this object's origin; otherwise it becomes a sibling that copies this object's local
 * pose. The proxy component or object then removes itself.
 */
using UnityEngine;

public class PrefabProxy : MonoBehaviour
{
    public GameObject prefab;
    public bool spawnAsChild;

    void Awake()
    {
        if (prefab != null)
        {
            GameObject instance = (GameObject)Instantiate(prefab);

            if (spawnAsChild)
                instance.transform.parent = transform;
            else
                instance.transform.parent = transform.parent;

            // Set after parenting so the instance takes on this object's pose, as a child or beside it.
            instance.transform.localPosition = spawnAsChild ? Vector3.zero : transform.localPosition;
            instance.transform.localRotation = spawnAsChild ? Quaternion.identity : transform.localRotation;
            instance.transform.localScale = spawnAsChild ? Vector3.one : transform.localScale;
        }

        // A child spawn removes only this component, because destroying the GameObject would also
        // destroy the new child.
        if (spawnAsChild)
            Destroy(this);
        else
            Destroy(gameObject);
    }
}
