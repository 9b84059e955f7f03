using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

/// The start: plays the game in the console as a built game would. It registers the scenes, loads
/// the first level and reads commands (see README); after each it runs frames and prints what
/// changed on screen and what the scripts logged.
public static class Program
{
	/// Frames run after a command that is not a wait.
	const float SettleTime = 0.2f;

	public static void Main(string[] args)
	{
		Scenes.Start();
		List<string> shown = new List<string>();
		Report(Console.Out, shown);
		string line;
		while (!Player.quitRequested && (line = Console.ReadLine()) != null)
		{
			line = line.Trim();
			if (line == "" || line.StartsWith("#")) continue;
			Console.WriteLine("> " + line);
			if (!Run(line, Console.Out, shown)) break;
		}
		Console.WriteLine(Player.quitRequested ? "(the game quit)" : "(end of input)");
	}

	/// Runs one command; false for quit.
	public static bool Run(string line, System.IO.TextWriter output, List<string> shown)
	{
		string[] words = line.Split(new char[] { ' ' }, 2);
		string rest = words.Length > 1 ? words[1] : "";
		float x, y, seconds = SettleTime;
		bool clickAtText = false;
		switch (words[0])
		{
			case "quit":
				return false;
			case "screen":
				foreach (GUIHost.Control c in GUIHost.controls)
					if (Shown(c))
						output.WriteLine(string.Format(CultureInfo.InvariantCulture, "  {0}  at {1:0},{2:0} size {3:0}x{4:0}", c, c.rect.x, c.rect.y, c.rect.width, c.rect.height));
				return true;
			case "click":
				string[] xy = rest.Split(' ');
				if (xy.Length == 2 && float.TryParse(xy[0], NumberStyles.Float, CultureInfo.InvariantCulture, out x)
					&& float.TryParse(xy[1], NumberStyles.Float, CultureInfo.InvariantCulture, out y))
					GUIHost.Click(new Vector2(x, y));
				else
				{
					clickAtText = true;
					GUIHost.ClickText(rest);
				}
				break;
			case "key":
				if (Input.KeyFromName(rest) == KeyCode.None) { output.WriteLine("unknown key: " + rest); return true; }
				Input.PressKey(rest);
				break;
			case "type":
				Input.TypeText(rest);
				break;
			case "wait":
				if (!float.TryParse(rest, NumberStyles.Float, CultureInfo.InvariantCulture, out seconds)) { output.WriteLine("wait <seconds>"); return true; }
				break;
			default:
				output.WriteLine("commands: click <text> | click <x> <y> | key <name> | type <text> | wait <seconds> | screen | quit");
				return true;
		}
		bool drawn = GUIHost.controls.Exists(c => c.text == rest);
		Player.Run(seconds);
		if (clickAtText && !GUIHost.lastClickHit && !drawn)
			output.WriteLine("nothing on screen is drawn with the text: " + rest);
		Report(output, shown);
		return !Player.quitRequested;
	}

	/// A control is listed when it shows a text or an image, or is a slider or scrollbar a player can drag.
	static bool Shown(GUIHost.Control c) { return c.ToString() != c.kind || c.kind == "slider" || c.kind == "scrollbar"; }

	/// Prints the controls that came on screen (+) or went (-), and what the scripts logged.
	static void Report(System.IO.TextWriter output, List<string> shown)
	{
		List<string> now = new List<string>();
		foreach (GUIHost.Control c in GUIHost.controls) if (Shown(c)) now.Add(c.ToString());
		foreach (string s in shown) if (!now.Contains(s)) output.WriteLine("- " + s);
		foreach (string s in now) if (!shown.Contains(s)) output.WriteLine("+ " + s);
		shown.Clear();
		shown.AddRange(now);
		foreach (string m in Debug.messages) output.WriteLine("log: " + m.Split('\n')[0]);
		Debug.messages.Clear();
	}
}
