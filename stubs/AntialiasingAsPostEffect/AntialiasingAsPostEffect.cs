// Stands in for the engine maker's standard image effect AntialiasingAsPostEffect; ScreenEffect only turns it on and off.
using UnityEngine;

public class AntialiasingAsPostEffect : MonoBehaviour {
}
