/*
 * One object both reads and writes a flat dictionary, chosen by isLoading. On load, each
 * DoVariable copies an existing key into the ref variable and leaves the variable as it was when
 * the key is absent; on save it stores the value under the name. DoSavableComponent nests a child
 * Serializer over a sub-dictionary, building a tree.
 */
using System;
using System.Collections.Generic;

public class Serializer
{
    private bool isLoading;
    private Dictionary<string, object> data;

    public Serializer(bool isLoading, Dictionary<string, object> data)
    {
        this.isLoading = isLoading;
        this.data = data;
    }

    public bool IsLoading()
    {
        return isLoading;
    }

    public void DoVariable(string name, ref bool variable)
    {
        if (isLoading)
        {
            // The direct cast needs the stored object to be exactly this type, or it throws
            // InvalidCastException.
            if (data.ContainsKey(name)) variable = (bool)data[name];
        }
        else
        {
            data[name] = variable;
        }
    }

    public void DoVariable(string name, ref int variable)
    {
        if (isLoading)
        {
            if (data.ContainsKey(name)) variable = (int)data[name];
        }
        else
        {
            data[name] = variable;
        }
    }

    public void DoVariable(string name, ref string variable)
    {
        if (isLoading)
        {
            if (data.ContainsKey(name)) variable = (string)data[name];
        }
        else
        {
            data[name] = variable;
        }
    }

    public void DoVariable(string name, ref float variable)
    {
        if (isLoading)
        {
            // Convert.ToSingle accepts any boxed number, so a stored double 1.5 or int 2 both
            // load.
            if (data.ContainsKey(name)) variable = Convert.ToSingle(data[name]);
        }
        else
        {
            data[name] = variable;
        }
    }

    public void DoVariable(string name, ref List<int> variable)
    {
        if (isLoading)
        {
            // A JSON array comes back as object[] of numbers; an unsaved one is still the list.
            if (data.ContainsKey(name))
            {
                variable = new List<int>();
                foreach (object item in (System.Collections.IEnumerable)data[name]) variable.Add(Convert.ToInt32(item));
            }
        }
        else
        {
            // The list reference itself is stored, not a copy.
            data[name] = variable;
        }
    }

    public void DoSavableComponent(string name, ISavableComponent savableComponent)
    {
        // On save a missing section is created. On load a missing section skips the component, so
        // it keeps its current state.
        if (!isLoading && !data.ContainsKey(name))
        {
            data[name] = new Dictionary<string, object>();
        }

        if (data.ContainsKey(name))
        {
            Serializer serializer = new Serializer(isLoading, (Dictionary<string, object>)data[name]);
            savableComponent.SaveLoad(serializer);
        }
    }
}
