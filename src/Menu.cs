/*
 * Treats a menu as open when its showing interpolator targets 1. At Start, it parents the menu to
 * the main camera 0.2 units ahead.
 */
using UnityEngine;

public class Menu : MonoBehaviour
{
    public Interpolator showingInterpolator;
    
    public bool IsOpen { get { return showingInterpolator.TargetValue == 1.0f; } }
    public bool Locked { get; set; }

    void Start()
    {
        transform.parent = Camera.main.transform;
        transform.localPosition = new Vector3(0f, 0f, 0.2f);
        transform.localRotation = Quaternion.identity;
    }
}
