using UnityEngine;

/// <summary>
/// A dummy GameObject holder to watch when scenes are torn-down.
/// </summary>
class SceneData<T> where T : class
{
    private GameObject go;
    private T data;

    public T Value
    {
        get
        {
            // If a scene is destroyed, all references to the game object will be
            // set to null. Therefore without us calling the destroy function we can
            // determine if the scene is destroyed
            
            if (go == null)
                return null;
            else
                return data;
        }

        set
        {
            // One-time instantiation
            if (go == null)
            {
                // One dummy per holder; later sets only swap the data.
                go = new GameObject("SceneDataDummy");
                go.hideFlags = HideFlags.HideInHierarchy;
            }

            // A set after teardown makes a new dummy, so the data is tied to the current scene.
            data = value;
        }
    }
}
