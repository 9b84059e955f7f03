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
		// Statics of the scripts that a new start of the program would not have: the language not read
		// back from the prefs, and text boxes left open by an earlier test.
		typeof(LocalizationManager).GetField("currentLanguage", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, "English");
		((System.Collections.ArrayList)typeof(TextBox).GetField("boxes", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null)).Clear();
		Player.Reset();
		Scenes.Register();
	}

	public void Dispose()
	{
		if (File.Exists(prefsFile)) File.Delete(prefsFile);
	}

	protected static void Run(float seconds) { Player.Run(seconds); }

	/// A new start of the program on the same PlayerPrefs: the menu after the intro is skipped.
	protected static void StartAtMenu()
	{
		typeof(LocalizationManager).GetField("currentLanguage", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, "English");
		Scenes.Start();
		Key("escape");
		Run(6);
		Assert.Equal(" loader", Application.loadedLevelName);
	}

	/// A single mission started from the menu, as a player starts one.
	protected static void StartMission(string title = "The Checkpoint")
	{
		StartAtMenu();
		Click("Play a mission");
		Click("Create game");
		Click(title);
		Click("Start mission");
		Run(1);
		Assert.Equal(2, Application.loadedLevel);
		Assert.Equal(GameMode.PLAYING, MissionManager.gameMode);
	}

	/// A saved profile opened on the menu's load page: the profile, then its save, then Load game.
	protected static void LoadProfile(string name, string save)
	{
		MissionLoader.get.LoadMenu(MenuPlace.loadProfile);
		Run(0.1f);
		Click(name);
		Click(save);
		Click("Load game");
	}

	/// Clicks a contact's nametag, as a player starts a talk, and runs until the talk is on screen.
	protected static void ClickNametag(string npcName)
	{
		GUIHost.Control tag = Control(npcName);
		GUIHost.Click(new Vector2(tag.rect.x + tag.rect.width / 2, tag.rect.y - 5));
		for (int i = 0; i < 100 && MissionManager.gameMode != GameMode.TALKING; i++) Run(0.1f);
		Run(0.2f);
		Assert.Equal(GameMode.TALKING, MissionManager.gameMode);
	}

	protected static object Global(string name) { return ConversationManager.get.globalVariables[name]; }

	/// Clicks the middle of the first control drawn with that image and runs a few frames.
	protected static void ClickImage(string image)
	{
		GUIHost.Control control = GUIHost.controls.Find(c => c.image == image);
		Assert.True(control != null, "nothing on screen shows " + image);
		ClickAt(control.rect);
	}

	protected static void ClickAt(Rect r)
	{
		GUIHost.Click(new Vector2(r.x + r.width / 2, r.y + r.height / 2));
		Player.Run(0.1f);
	}

	/// The first control drawn with that text.
	protected static GUIHost.Control Control(string text)
	{
		GUIHost.Control control = GUIHost.controls.Find(c => c.text == text);
		Assert.True(control != null, "nothing on screen is drawn with the text: " + text);
		return control;
	}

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
