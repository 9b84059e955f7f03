using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// Each test starts a fresh engine with its own PlayerPrefs file and the game's scenes registered,
/// as the start registers them.
public abstract class GameTest : IDisposable
{
	protected readonly string prefsFile = Path.Combine(Path.GetTempPath(), "prefs-" + Guid.NewGuid().ToString("N"));

	protected GameTest()
	{
		PlayerPrefs.path = prefsFile;
		// The one static of the scripts that outlives a level load and is not read back from the prefs.
		typeof(LocalizationManager).GetField("currentLanguage", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, "English");
		Player.Reset();
		Scenes.Register();
	}

	public void Dispose()
	{
		if (File.Exists(prefsFile)) File.Delete(prefsFile);
	}

	protected static void Run(float seconds) { Player.Run(seconds); }

	/// Clicks the control drawn with that text and runs a few frames.
	protected static void Click(string text)
	{
		GUIHost.ClickText(text);
		Player.Run(0.1f);
		Assert.True(GUIHost.lastClickHit, "nothing on screen is drawn with the text: " + text);
	}

	protected static void Key(string name) { Input.PressKey(name); Player.Run(0.1f); }

	protected static void Type(string text) { Input.TypeText(text); Player.Run(0.1f); }

	/// The texts on screen, one control a line.
	protected static List<string> Screen()
	{
		List<string> lines = new List<string>();
		foreach (GUIHost.Control c in GUIHost.controls) lines.Add(c.ToString());
		return lines;
	}

	protected static bool OnScreen(string text)
	{
		foreach (GUIHost.Control c in GUIHost.controls) if (c.text == text) return true;
		return false;
	}

	protected static T Find<T>() where T : UnityEngine.Object { return (T)UnityEngine.Object.FindObjectOfType(typeof(T)); }

	protected static void NoErrors()
	{
		Assert.True(Debug.errorCount == 0, string.Join("\n", Debug.messages));
	}
}
