/*
 * Groups named child components. It raises its own SaveNeeded when any child does, and in SaveLoad
 * gives each non-null child its own nested section under that child's name. Empty names only log a
 * warning, and null components are skipped both when subscribing and when serializing.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class SaveGroup : SavableComponent
{
    [Serializable]
    public class SaveObject
    {
        public string name;
        public SavableComponent component;
    }

    public List<SaveObject> objectsToSave;

    void Start()
    {
        // subscribe to child components changes
        foreach (SaveObject obj in objectsToSave)
        {
            if (obj.name == null || obj.name == String.Empty) Debug.LogWarning("invalid save name", this);
            if (obj.component != null)
            {
                obj.component.SaveNeeded += delegate(ISavableComponent savableComponent) { OnSaveNeeded(); };
            }
        }
    }

    public override void SaveLoad(Serializer serializer)
    {
        // serialize all the objects
        foreach (SaveObject obj in objectsToSave)
        {
            if (obj.component != null)
            {
                serializer.DoSavableComponent(obj.name, obj.component);
            }
        }
    }
}
