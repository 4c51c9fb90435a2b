/*
 * Base for saveable behaviours: subclasses implement SaveLoad in both directions and call
 * OnSaveNeeded to raise SaveNeeded.
 */
using UnityEngine;

public abstract class SavableComponent : MonoBehaviour, ISavableComponent
{

    public event SaveNeededHandler SaveNeeded;

    protected void OnSaveNeeded()
    {
        if (SaveNeeded != null)
        {
            SaveNeeded(this);
        }
    }

    public abstract void SaveLoad(Serializer s);

}
