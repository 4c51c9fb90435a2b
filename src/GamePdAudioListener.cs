/*
 * When SceneManager raises InitializeAudio, adds a GamePdComponent, registers TestFunction under
 * "test-function", creates "audio-listener" and has it follow this object's transform with a
 * TransformLatency of 0.016.
 */
using UnityEngine;

public class GamePdAudioListener : MonoBehaviour
{
    private GamePdComponent component;

    void Start() {
        SceneManager.Instance.InitializeAudio += delegate() {
            component = gameObject.AddComponent<GamePdComponent>();
            
            component.AddMethod<string, float>("test-function", TestFunction);
            
            component.Create("audio-listener");
            component.UseTransform(true);
            component.TransformLatency = 0.016f;
        };
    }

    private void TestFunction(string a, float b) {
        print("Messaging test: " + a + " " + b);
    }
}
