// The example's scene, built in code from the game's classes as a Unity scene would hold them. Each part of the
// game adds its objects in a part of its own (Scene*.cs); tests build the pieces they need with the same calls.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static partial class Scene
{
	static List<GameObject> roots = new List<GameObject>();

	/// <summary>A new object. A root stays inactive until the scene is built, so that the fields set on its
	/// components are in place before their Awake, as when Unity loads a scene.</summary>
	public static GameObject Node(string name, Transform parent = null, Vector3 position = default(Vector3))
	{
		var g = new GameObject(name);
		if (parent == null) { g.SetActive(false); roots.Add(g); }
		else g.transform.parent = parent;
		g.transform.localPosition = position;
		return g;
	}

	public static T Add<T>(GameObject g, Action<T> set = null) where T : Component
	{
		var c = g.AddComponent<T>();
		if (set != null) set(c);
		return c;
	}

	/// <summary>An object holding one Interpolator, the game's value that eases over time.</summary>
	public static Interpolator Value(string name, Transform parent, Action<Interpolator> set = null)
	{
		return Add(Node(name, parent), set);
	}

	/// <summary>The component of that type that some part has built, or null.</summary>
	public static T Built<T>() where T : Component
	{
		return roots.Select(g => Inactive<T>(g.transform)).FirstOrDefault(c => c != null)
			?? (T)UnityEngine.Object.FindObjectsOfType(typeof(T)).FirstOrDefault();
	}

	static T Inactive<T>(Transform t) where T : Component
	{
		return t.GetComponent<T>() ?? t.Cast<Transform>().Select(Inactive<T>).FirstOrDefault(c => c != null);
	}

	/// <summary>Wakes every root made since the last call, as a scene's objects wake once it is loaded.</summary>
	public static void Activate()
	{
		var made = roots.ToArray();
		roots.Clear();
		foreach (var g in made) if (g != null) g.SetActive(true);
	}

	public static void Build()
	{
		BuildLogic();
		BuildAudio();
		BuildSaves();
		BuildMenus();
		BuildPlayer();
		BuildSynth();
		BuildStudio();
		BuildPuzzles();
		BuildRecording();
		Activate();
	}

	/// <summary>world2: the same scene, and the intro that the player plays there on a first start.</summary>
	public static void BuildWorld2()
	{
		Build();
		MakeIntro();
		Activate();
	}

	public static string Status()
	{
		var parts = new List<string>();
		LogicStatus(parts);
		AudioStatus(parts);
		SavesStatus(parts);
		MenusStatus(parts);
		PlayerStatus(parts);
		SynthStatus(parts);
		StudioStatus(parts);
		PuzzlesStatus(parts);
		RecordingStatus(parts);
		return string.Join("; ", parts);
	}

	// Each part of the game builds its objects, and adds to the state printed after each command, in a file of its own.
	static partial void BuildAudio();
	static partial void BuildSaves();
	static partial void BuildMenus();
	static partial void BuildPlayer();
	static partial void BuildSynth();
	static partial void BuildStudio();
	static partial void BuildPuzzles();
	static partial void BuildRecording();
	static partial void AudioStatus(List<string> parts);
	static partial void SavesStatus(List<string> parts);
	static partial void MenusStatus(List<string> parts);
	static partial void PlayerStatus(List<string> parts);
	static partial void SynthStatus(List<string> parts);
	static partial void StudioStatus(List<string> parts);
	static partial void PuzzlesStatus(List<string> parts);
	static partial void RecordingStatus(List<string> parts);
}
