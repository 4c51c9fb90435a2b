// The start: does the engine's part and no more. It builds the scene in code from the game's classes, registers it
// under the scene names the game loads, loads the one that its argument names ("Studio" by default), and runs the
// frame loop on input read from standard input, one line each:
//   wait <seconds> | frames <n> | sleep <seconds> | key <name> [down|up] | button <name> [down|up] | axis <name> <value>
//   mouse <x> <y> | click | type <text> | move <object> <x> <y> <z> | tree | quit        (a key or button without down/up is pressed and released)
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;

static class Program
{
	static int Main(string[] args)
	{
		Engine.FrameStep = 1f / 60f;
		// The system's file browser (`open`) is a stand-in in the program's bin folder.
		Environment.SetEnvironmentVariable("PATH", Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "bin") + ":" + Environment.GetEnvironmentVariable("PATH"));
		Engine.RegisterScene("Studio", Scene.Build);
		Engine.RegisterScene("world2", Scene.BuildWorld2);
		Engine.RegisterScene("OldMenus", Scene.BuildOldMenusScene);
		Engine.LoadScene(args.Length > 0 ? args[0] : "Studio");
		PrintTree();
		string line;
		while (Engine.Running && (line = Console.ReadLine()) != null)
		{
			line = line.Trim();
			if (line.Length == 0 || line.StartsWith("#")) continue;
			Console.WriteLine("> " + line);
			try { Command(line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries), line); }
			catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException || e is ArgumentException || e is NullReferenceException) { Console.WriteLine("? " + e.Message); }
		}
		if (Engine.Running) Application.Quit();
		Console.WriteLine("Quit after " + Time.frameCount + " frames, at " + Time.time.ToString("0.00", CultureInfo.InvariantCulture) + " s.");
		return 0;
	}

	static float F(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }

	static void Command(string[] w, string line)
	{
		// A name may have spaces ("Mouse X", "left shift"): it is every word between the command and its value.
		bool press = w[w.Length - 1] != "down" && w[w.Length - 1] != "up";
		bool down = w[w.Length - 1] == "down";
		string name = string.Join(" ", w.Skip(1).Take(w.Length - (press ? 1 : 2)));
		switch (w[0])
		{
			case "wait": Run((int)Math.Ceiling(F(w[1]) / Engine.FrameStep)); break;
			case "frames": Run(int.Parse(w[1])); break;
			case "sleep": System.Threading.Thread.Sleep((int)(F(w[1]) * 1000)); break;
			case "key":
				if (press) { Input.SetKey(name, true); Run(1); Input.SetKey(name, false); Run(1); }
				else Input.SetKey(name, down);
				break;
			case "button":
				if (press) { Input.SetButton(name, true); Run(1); Input.SetButton(name, false); Run(1); }
				else Input.SetButton(name, down);
				break;
			case "axis": Input.SetAxis(string.Join(" ", w.Skip(1).Take(w.Length - 2)), F(w[w.Length - 1])); break;
			case "mouse": Input.SetMousePosition(new Vector3(F(w[1]), F(w[2]), 0)); break;
			// The left mouse button is also the game's "Interact" button, as its input settings bind it.
			case "click": Click(true); Run(1); Click(false); Run(1); break;
			case "type": Input.Type(line.Substring(5)); Run(1); break;
			case "move": GameObject.Find(w[1]).transform.position = new Vector3(F(w[2]), F(w[3]), F(w[4])); Run(1); break;
			case "tree": PrintTree(); break;
			case "quit": Application.Quit(); break;
			default: Console.WriteLine("? unknown command"); break;
		}
	}

	static void Click(bool down)
	{
		Input.SetMouseButton(0, down);
		Input.SetButton("Interact", down);
	}

	static void Run(int frames)
	{
		// Frames keep pace with the real clock, as the game's own threads and the programs it starts do.
		var clock = System.Diagnostics.Stopwatch.StartNew();
		for (int i = 0; i < frames && Engine.Running; i++)
		{
			Engine.Frame();
			int ahead = (int)((i + 1) * Engine.FrameStep * 1000 - clock.ElapsedMilliseconds);
			if (ahead > 0) System.Threading.Thread.Sleep(ahead);
		}
		Console.WriteLine(string.Format(CultureInfo.InvariantCulture, "[frame {0}, {1:0.00} s] {2}", Time.frameCount, Time.time, Scene.Status()));
		// What OnGUI drew as text in the last frame (each text once).
		if (GUI.Labels.Count > 0) Console.WriteLine("gui: " + string.Join(" | ", GUI.Labels.Select(l => l.text).Distinct()));
	}

	static void PrintTree()
	{
		Console.WriteLine("Scene '" + Application.loadedLevelName + "':");
		foreach (GameObject g in UnityEngine.Object.FindObjectsOfType(typeof(GameObject)))
			if (g.transform.parent == null) Print(g.transform, "  ");
	}

	static void Print(Transform t, string indent)
	{
		var names = t.GetComponents<Component>().Where(c => !(c is Transform)).Select(c => c.GetType().Name);
		Console.WriteLine(indent + t.name + " [" + string.Join(", ", names) + "]");
		foreach (Transform child in t) Print(child, indent + "  ");
	}
}
