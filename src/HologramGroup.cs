/*
 * At Start, copies a shared clickable interpolator and a set of showing interpolators onto every
 * Hologram under the listed transforms.
 */
using UnityEngine;
using System.Collections.Generic;

public class HologramGroup : MonoBehaviour
{
    public Interpolator clickableInterpolator;

    [HideInInspector]
    public List<Interpolator> showingInterpolators = new List<Interpolator>();

    public List<Transform> holograms = new List<Transform>();
    
    void Start()
    {
        foreach(var t in holograms)
            foreach(var h in t.GetComponentsInChildren<Hologram>())
            {
                // The clickable interpolator is overridden only when one is set. Showing
                // interpolators are appended to each hologram's own list, not replacing it.
                if(clickableInterpolator != null)
                    h.clickableInterpolator = clickableInterpolator;

                foreach(var i in showingInterpolators)
                    h.showingInterpolators.Add(i);
            }
    }
}
