using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One instance of a Pd abstraction, put in a slot by GamePdSlotManager. Its receivers are its name,
/// a dash and the method, e.g. "component-3-play".
/// </summary>
public class GamePdComponent : MonoBehaviour {

	/// <summary>
	/// Seconds the patch keeps its slot after the component is destroyed, so its sound can fade.
	/// </summary>
	private const float releaseDelay = 1f;

	private static int count;

	private string componentName;
	private string slot;
	private Dictionary<string, Action<object[]>> methods = new Dictionary<string, Action<object[]>>();

	private bool useTransform;
	private float transformLatency = 0.1f;
	private Vector3 sentPosition;
	private float sentYaw;

	/// <summary>
	/// Seconds over which the patch glides to each new position.
	/// </summary>
	public float TransformLatency {
		set { transformLatency = value; }
	}

	/// <summary>
	/// Methods added and a transform used before Create take effect here.
	/// </summary>
	public void Create (string abstraction, params object[] args) {
		componentName = "component-" + ++count;
		foreach (var method in methods) {
			PdEngine.Bind(componentName + "-" + method.Key, method.Value);
		}
		slot = GamePdSlotManager.GetSlot(abstraction, componentName, args);
		if (useTransform) {
			UseTransform(true);
		}
	}

	public string GetComponentName () {
		return componentName;
	}

	public GamePd.Message ComponentMessage (string method, string selector, params object[] args) {
		return new GamePd.Message(componentName + "-" + method, selector, args);
	}

	public void SendComponentMessage (string method, string selector, params object[] args) {
		GamePd.SendPdMessage(ComponentMessage(method, selector, args));
	}

	public void AddMethod (string name, Action callback) {
		Bind(name, delegate(object[] args) { callback(); });
	}

	public void AddMethod<T1, T2> (string name, Action<T1, T2> callback) {
		Bind(name, delegate(object[] args) {
			callback((T1)Convert.ChangeType(args[0], typeof(T1)), (T2)Convert.ChangeType(args[1], typeof(T2)));
		});
	}

	private void Bind (string name, Action<object[]> handler) {
		methods[name] = handler;
		if (componentName != null) {
			PdEngine.Bind(componentName + "-" + name, handler);
		}
	}

	/// <summary>
	/// Tells the patch whether to pan and roll off by position; while on, moves are sent.
	/// </summary>
	public void UseTransform (bool use) {
		useTransform = use;
		if (componentName != null) {
			SendComponentMessage("use-transform", "float", use ? 1 : 0);
		}
	}

	/// <summary>
	/// Sends the position to jump to at once, without gliding.
	/// </summary>
	public void SnapTransform () {
		SendTransform(0f);
	}

	private void SendTransform (float latency) {
		sentPosition = transform.position;
		sentYaw = transform.eulerAngles.y;
		SendComponentMessage("transform", "list", sentPosition.x, sentPosition.y, sentPosition.z, sentYaw, latency * 1000f);
	}

	void LateUpdate () {
		if (useTransform && componentName != null && (transform.position != sentPosition || transform.eulerAngles.y != sentYaw)) {
			SendTransform(transformLatency);
		}
	}

	/// <summary>
	/// Loadbangs the slot's canvas, which resets the patch.
	/// </summary>
	public void Loadbang () {
		GamePd.SendPdMessage("pd-" + slot, "loadbang");
	}

	void OnDestroy () {
		if (slot != null) {
			foreach (var method in methods) {
				PdEngine.Unbind(componentName + "-" + method.Key);
			}
			GamePdSlotManager.ReleaseSlotDelayed(slot, releaseDelay);
		}
	}
}
