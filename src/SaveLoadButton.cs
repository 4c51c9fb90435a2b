using UnityEngine;

/// <summary>
/// Holds the menu, saver and category for a save or load button; Start does nothing.
/// </summary>
public class SaveLoadButton : MonoBehaviour {

    public Interpolator interpolator;

    // the menu that will be pushed when this button is pressed
    public Menu menu;

    // the component that does saving and loading
    public SavableComponent savableComponent;

    // category in the persistence dictionary to serialize into/deserialize from
    public string category;
    
    void Start () 
    {
    }
}
