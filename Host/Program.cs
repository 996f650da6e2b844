using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// The start: plays the engine's part. Registers the scenes, loads the first one (the logos), runs
/// frames and reads commands, one a line, from a file or standard input.
/// </summary>
public static class Program
{
	public static int Main(string[] args)
	{
		Scenes.RegisterAll();
		EngineDriver.LoadScene(Scenes.First);
		TextReader input = args.Length > 0 ? new StreamReader(args[0]) : Console.In;
		string line;
		while ((line = input.ReadLine()) != null)
		{
			line = line.Trim();
			if (line.Length == 0 || line.StartsWith("#"))
				continue;
			Console.WriteLine("> " + line);
			if (!Run(line))
				break;
		}
		// Frames here take no real time, while the game saves on a worker thread that looks for work
		// every 100 ms: give it the time a player's last frames would have given it.
		System.Threading.Thread.Sleep(500);
		Console.Out.Flush();
		// The engine's player ends the process when it quits, whatever threads the game left running.
		Environment.Exit(0);
		return 0;
	}

	/// <summary>Runs one command; false on quit.</summary>
	public static bool Run(string line)
	{
		int space = line.IndexOf(' ');
		string command = space < 0 ? line : line.Substring(0, space);
		string argument = space < 0 ? "" : line.Substring(space + 1).Trim();
		switch (command)
		{
			case "wait":
				EngineDriver.Run(float.Parse(argument, System.Globalization.CultureInfo.InvariantCulture));
				break;
			case "click":
				Click(argument);
				break;
			case "drag":
				string[] ends = argument.Split(' ');
				Drag(ends[0], ends[1]);
				break;
			case "key":
				EngineDriver.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), argument));
				EngineDriver.Step(2);
				break;
			case "type":
				EngineDriver.TypeText(argument);
				EngineDriver.Step(2);
				break;
			case "screen":
				Console.WriteLine(Screen());
				break;
			case "quit":
				return false;
			default:
				Console.WriteLine("unknown command: " + command);
				break;
		}
		return true;
	}

	/// <summary>Finds an active object by name or by path ("a/b").</summary>
	public static GameObject Find(string nameOrPath)
	{
		GameObject go = GameObject.Find(nameOrPath);
		if (go == null)
			Console.WriteLine("no active object: " + nameOrPath);
		return go;
	}

	/// <summary>Where the object is on the screen, through the main camera.</summary>
	public static Vector3 ScreenPoint(GameObject go)
	{
		Collider collider = go.GetComponent<Collider>();
		Vector3 world = go.transform.position;
		if (collider is BoxCollider)
			world += ((BoxCollider)collider).center;
		else if (collider is SphereCollider)
			world += ((SphereCollider)collider).center;
		Vector3 point = Camera.main.WorldToScreenPoint(world);
		point.z = 0f;
		return point;
	}

	/// <summary>Moves the mouse onto the object, presses and releases it over frames.</summary>
	public static bool Click(string nameOrPath)
	{
		GameObject go = Find(nameOrPath);
		if (go == null)
			return false;
		Click(go);
		return true;
	}

	public static void Click(GameObject go)
	{
		Vector3 point = ScreenPoint(go);
		EngineDriver.SetMouse(point, false);
		EngineDriver.Step(1);
		EngineDriver.SetMouse(point, true);
		EngineDriver.Step(2);
		EngineDriver.SetMouse(point, false);
		EngineDriver.Step(2);
	}

	public static bool Drag(string from, string to)
	{
		GameObject a = Find(from), b = Find(to);
		if (a == null || b == null)
			return false;
		Vector3 start = ScreenPoint(a), end = ScreenPoint(b);
		EngineDriver.SetMouse(start, false);
		EngineDriver.Step(1);
		EngineDriver.SetMouse(start, true);
		EngineDriver.Step(2);
		for (int i = 1; i <= 10; i++)
		{
			EngineDriver.SetMouse(Vector3.Lerp(start, end, i / 10f), true);
			EngineDriver.Step(1);
		}
		EngineDriver.SetMouse(end, false);
		EngineDriver.Step(2);
		return true;
	}

	/// <summary>The active objects, one a line, indented by depth, with their visible texts.</summary>
	public static string Screen()
	{
		List<string> lines = new List<string>();
		foreach (GameObject go in EngineDriver.ActiveObjects())
		{
			int depth = 0;
			for (Transform t = go.transform.parent; t != null; t = t.parent)
				depth++;
			string line = new string(' ', 2 * depth) + go.name;
			tk2dTextMesh text = go.GetComponent<tk2dTextMesh>();
			if (text != null && !string.IsNullOrEmpty(text.text))
				line += " \"" + text.text.Replace("\n", "\\n") + "\"";
			tk2dUITextInput input = go.GetComponent<tk2dUITextInput>();
			if (input != null)
				line += " [" + input.Text + "]";
			tk2dBaseSprite sprite = go.GetComponent<tk2dBaseSprite>();
			if (sprite != null && sprite.color.a < 1f)
				line += " (alpha " + sprite.color.a.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture) + ")";
			lines.Add(line);
		}
		return string.Join(Environment.NewLine, lines);
	}
}
