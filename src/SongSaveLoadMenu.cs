/*
 * Connects a file menu to a savable component so songs can be saved or loaded. Start passes the
 * category to the file menu and subscribes to its Confirmed event. On save, the component writes
 * into a fresh Content dictionary that is stored under the category and filename; on load, the
 * stored Content dictionary is read back into the component. The menu is popped after either path,
 * even when loading fails.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class SongSaveLoadMenu : MonoBehaviour 
{
    public enum DialogType { Save, Load };

    public DialogType dialogType;

    // category in the persistence dictionary to serialize into/deserialize from
    public string category;

    // the component that does saving and loading
    public SavableComponent savableComponent;

    public MenuFile fileMenu;

	// Use this for initialization
	void Start () 
    {
        fileMenu.Category = category;
        fileMenu.Confirmed += ( string filename ) =>
            {
                if (dialogType == DialogType.Save)
                {
                    print("Saving " + filename);

                    var dict = new Dictionary<string, object>();
                    dict["Content"] = new Dictionary<string, object>();

                    // serialize
                    savableComponent.SaveLoad( new Serializer( false, (Dictionary<string, object>) dict["Content"] ) );

                    // write file
                    GameState.WriteSaveState( category, filename, dict );
                }
                else
                {
                    print("Loading song " + filename);
                    // Any load failure, such as a missing Content key, is logged and shown to the
                    // user rather than thrown.
                    try
                    {
                        // read file
                        var dict = GameState.LoadSaveState(category, filename);

                        // deserialize
                        savableComponent.SaveLoad(new Serializer(true, (Dictionary<string, object>)dict["Content"]));
                    }
                    catch (Exception e)
                    {
                        Debug.LogException(e);
                        ErrorMenu.Instance.ShowError("There was an error loading the song.", null, false);
                    }
                }

                MenuManager.PopMenu();
            };
	}
}
