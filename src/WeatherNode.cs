/*
 * Registers with Weather on start and removes itself on destroy.
 */
using UnityEngine;

public class WeatherNode : MonoBehaviour
{
    public int region;

    void Start()
    {
        Weather.AddNode(this);
    }

	void OnDestroy()
	{
        Weather.RemoveNode(this);
	}
}
