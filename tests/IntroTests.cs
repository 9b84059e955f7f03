/*
 * Each test starts the program at the intro and follows it by engine time alone, from the logo
 * with the intro track, through the movie and the title, to the menu level named " loader". Music
 * reads the soundtrack manager's audio source, whose clip changes from the intro track to the menu
 * track when the menu level loads. The console test drives the same start through Program.Run
 * instead of direct calls.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

/// The intro (level 0), the soundtrack and the start's console.
public class IntroTests : GameTest
{
	static AudioSource Music() { return (AudioSource)SoundTrackManager.get.GetComponent(typeof(AudioSource)); }

	static bool Drawn(string image)
	{
		foreach (GUIHost.Control c in GUIHost.controls) if (c.image == image) return true;
		return false;
	}

	[Fact]
	public void TheIntroShowsLogoMovieAndTitleWithItsMusicThenLoadsTheMenu()
	{
		Scenes.Start();
		Run(0.5f);
		Assert.True(Drawn("Logo"));
		Assert.True(Music().isPlaying);
		Assert.Equal("Intro music", Music().clip.name);
		// The movie is drawn by 20.5 seconds and the title by 34.5 seconds, and the menu level is
		// loaded five seconds after that.
		Run(20);
		Assert.True(Drawn("Intro movie"));
		Run(14);
		Assert.True(Drawn("Title"));
		Assert.Equal(0, Application.loadedLevel);
		Run(5);
		Assert.Equal(" loader", Application.loadedLevelName);
		Assert.True(OnScreen("Quit"));
		NoErrors();
	}

	[Fact]
	public void EscapeSkipsToTheTitleWhichStillFadesOutBeforeTheMenu()
	{
		Scenes.Start();
		Run(1);
		Key("escape");
		// Escape at one second reaches the title within 1.5 seconds, but level 0 still holds at
		// 4.5 seconds and the menu is reached by 7.
		Run(1.5f);
		Assert.True(Drawn("Title"));
		Assert.False(Drawn("Intro movie"));
		Run(2);
		Assert.Equal(0, Application.loadedLevel);
		Run(2.5f);
		Assert.Equal(1, Application.loadedLevel);
	}

	[Fact]
	public void TheIntroTrackFadesOutWithTheTitleAndTheMenuTrackPlaysInTheMenu()
	{
		Scenes.Start();
		Key("space");
		Run(4.9f);
		AudioSource music = Music();
		Assert.Equal(0, Application.loadedLevel);
		Assert.Equal("Intro music", music.clip.name);
		// The volume is checked partway through the fade, before the menu level loads half a
		// second later and restores it to 1.
		Assert.InRange(music.volume, 0.01f, 0.9f);
		Run(0.5f);
		Assert.Equal(1, Application.loadedLevel);
		Assert.Equal("Menu music", music.clip.name);
		Assert.True(music.isPlaying);
		Assert.Equal(1f, music.volume);
	}

	[Fact]
	public void TheConsoleShowsTheMainMenuAndItsQuitEndsTheGame()
	{
		Scenes.Start();
		StringWriter output = new StringWriter();
		List<string> shown = new List<string>();
		// Run returns true while the game keeps running and false once Quit ends it; the same
		// writer collects the output of both commands.
		Assert.True(Program.Run("wait 40", output, shown));
		Assert.Contains("+ button: Quit", output.ToString());
		Assert.Contains("+ toggle: [Danish flag]", output.ToString());
		Assert.False(Program.Run("click Quit", output, shown));
		Assert.True(Player.quitRequested);
	}
}
