using UnityEngine;

/// <summary>
/// Stands in for a prefab: spawns it at this transform and then removes itself.
/// </summary>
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

            // Reset after parenting so the instance takes on this object's pose, or its parent's.
            instance.transform.localPosition = Vector3.zero;
            instance.transform.localRotation = Quaternion.identity;
            instance.transform.localScale = Vector3.one;
        }

        // As a child, only this component is removed so the new instance survives.
        if (spawnAsChild)
            Destroy(this);
        else
            Destroy(gameObject);
    }
}
