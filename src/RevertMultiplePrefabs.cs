/*
 * An empty MonoBehaviour component with no fields and an empty Main method.
 */
using System;
using UnityEngine;


[Serializable]
public class RevertMultiplePrefabs : MonoBehaviour
{
	public virtual void Main()
	{
	}
}
