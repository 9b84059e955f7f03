using UnityEngine;
using Xunit;

/// The article, the debrief, the extro and the way back; saving progress; help and failure.
public class ArticleTests : GameTest
{
	const string MorningQuote = "I leave home at five. The drive is twenty minutes, the queue can be three hours, and if I am late a tired colleague has to stay on after her night shift.";

	/// Samira's whole talk with its three quotes taken; its last reply sends the journalist to the article.
	static void TalkToSamiraTakingQuotes()
	{
		ClickNametag("Samira");
		Click("What does a morning at the checkpoint look like for you?");
		// The button shows how many quotes have been taken so far, so each later click names the
		// next count.
		Click("Take quote (0/5)");
		Click("Who are the patients waiting for you?");
		Click("Take quote (1/5)");
		Click("So the soldiers are not all the same?");
		Click("Take quote (2/5)");
		Click("Thank you. I should let you keep your place.");
		Click("Thank you, Samira. Good luck with your shift.");
		// Gives the last reply time to finish before the game switches to the article.
		Run(3.5f);
		Assert.Equal(GameMode.ARTICLE, MissionManager.gameMode);
	}

	[Fact]
	public void TheArticleIsWrittenFromTheMissionsHeadlinesPhotosAndTheTakenQuotes()
	{
		StartMission("The Checkpoint");
		TalkToSamiraTakingQuotes();
		Article article = QuoteManager.get.article;

		Click("HEADLINE");
		Assert.True(OnScreen("Soldiers at the Checkpoint: Security Comes First"));
		Assert.True(OnScreen("Workers and Students Wait Every Day to Cross"));
		// Headlines are chosen by their 1-based label but stored 0-based, so "Headline 2" gives
		// selectedHeadline 1.
		Click("Headline 2");
		Assert.Equal(1, article.selectedHeadline);
		Assert.True(OnScreen("Hours in Line: One Morning at the Checkpoint"));

		Click("PHOTO");
		Assert.Equal(6, GUIHost.controls.FindAll(c => c.image.StartsWith("Checkpoint photo")).Count);
		// The same offset applies to photos: "Checkpoint photo 3" is selectedPhoto 2.
		ClickImage("Checkpoint photo 3");
		Assert.Equal(2, article.selectedPhoto);
		Click("Back");

		Click("QUOTES");
		Assert.True(OnScreen(MorningQuote));
		Click("Quote 1");
		Click("Lead");
		Assert.Equal(MorningQuote, article.quotes[0]);
		// The lead quote alone brings palAlign to 2; the body quote below raises it to 3 and
		// isrAlign to 1.
		Assert.Equal(2, article.palAlign);
		Click("Quote 2");
		Click("Body");
		Assert.Equal(3, article.palAlign);
		Assert.Equal(1, article.isrAlign);
		NoErrors();
	}

	[Fact]
	public void AHeadlineListWithoutSpacesBetweenItsElementsGivesEveryHeadline()
	{
		StartMission("The Checkpoint");
		// With no whitespace between the elements, only the mission with id "Checkpoint" must
		// supply the headlines shown.
		ArticleHeadline.SetSourceScript(UtilityTests.Text("HeadlineList", "<headlinelist><mission id=\"Embedded\"><headline>E1</headline><headline>E2</headline><headline>E3</headline></mission>"
			+ "<mission id=\"Checkpoint\"><headline>C1</headline><headline>C2</headline><headline>C3</headline></mission></headlinelist>"));
		// Opens the article directly, without a conversation first.
		MissionManager.get.FireMissionEvent("e_article");
		Run(3.5f);
		Click("HEADLINE");
		Assert.True(OnScreen("C1") && OnScreen("C2") && OnScreen("C3"));
	}

	[Fact]
	public void TheSubmittedArticleIsScoredDebriefedAndTheExtroLeadsBackToTheMainMenu()
	{
		StartMission("The Checkpoint");
		TalkToSamiraTakingQuotes();
		float trust = (float)Global("g_samira_trust");
		Click("QUOTES");
		Click("Quote 2");
		Click("Lead");
		Click("Quote 1");
		Click("Body");
		Click("Quote 3");
		Click("Sub text");
		Click("Submit article");

		Assert.True((float)Global("g_player_level") > 0.5f);
		Assert.True((float)Global("g_palestinian_alignment") > 0);
		Assert.Equal(trust, Global("g_samira_attitude"));
		MissionInfo checkpoint = (MissionInfo)MissionInfo.missions[1];
		// The level starts at 0.5, so the gain picks the debrief: under 0.35 gives 0, under 0.65
		// gives 1, under 0.95 gives 2, else 3 (a gain of 0.5 gives debrief 1).
		float gain = (float)Global("g_player_level") - 0.5f;
		Assert.True(OnScreen(checkpoint.neutralDebrief[gain < 0.35f ? 0 : gain < 0.65f ? 1 : gain < 0.95f ? 2 : 3]));
		Click("Continue");
		Assert.Equal(GameMode.EXTRO, MissionManager.gameMode);
		Run(1);
		// Either extro may be shown, so the test accepts the first line of either.
		Assert.True(OnScreen(checkpoint.extro1.Split('\n')[0]) || OnScreen(checkpoint.extro2.Split('\n')[0]));
		Assert.Contains(GUIHost.controls, c => c.image.StartsWith("Slide"));

		// Pause holds the scrolling text; Skip (or escape) ends it.
		Click("Pause");
		GUIHost.Control text = GUIHost.controls.Find(c => c.kind == "label");
		Run(1);
		// While paused, the scrolling label keeps its vertical position.
		Assert.Equal(text.rect.y, GUIHost.controls.Find(c => c.kind == "label").rect.y);
		Click("Pause");
		Run(1);
		// Once resumed, the label's y grows again.
		Assert.True(GUIHost.controls.Find(c => c.kind == "label").rect.y > text.rect.y);
		Key("escape");
		Run(0.5f);
		// Level 1 is the main menu; the mission info is cleared on the way back.
		Assert.Equal(1, Application.loadedLevel);
		Assert.True(OnScreen("Play a mission"));
		Assert.Null(MissionLoader.get.currentMissionInfo);
	}

	[Fact]
	public void ACampaignSavesItsProfileArticleAndGlobalsAndTheLastMissionEndsWithTheCredits()
	{
		StartAtMenu();
		GameProfile lea = new GameProfile("Lea", false);
		lea.SetMissionAvailability("EndGame", true);
		GameProfile.AddProfile("Lea");
		lea.SaveProfile("New game");
		LoadProfile("Lea", "New game");

		Click("Embedded");
		Click("Start mission");
		Run(0.5f);
		ClickNametag("Omri");
		Click("What is a patrol like for your soldiers?");
		GUIText end = (GUIText)GameObject.Find("End conversation").GetComponent(typeof(GUIText));
		// A GUIText is anchored at its upper left corner in viewport coordinates, so 4 pixels
		// right of and 4 below that corner lands inside its first character.
		GUIHost.Click(new Vector2(end.transform.position.x * UnityEngine.Screen.width + 4, end.transform.position.y * UnityEngine.Screen.height - 4));
		Run(0.2f);
		MissionManager.get.FireMissionEvent("e_article");
		Run(3.5f);
		Click("Submit article");
		float level = (float)Global("g_player_level");
		Assert.Equal("Embedded completed", MissionLoader.get.currentSave);
		// The conversation state is stored under the profile and save names, so a later start can
		// bring it back.
		Assert.NotEqual("", PlayerPrefs.GetString(Utilities.profileDirectory + "/Lea/Embedded completed/ConversationManager.sav"));
		Click("Continue");
		Key("escape");
		Run(0.5f);
		Assert.True(OnScreen("Choose a mission"));

		// The next start of the program: the saved profile brings back its missions, article and globals.
		StartAtMenu();
		LoadProfile("Lea", "Embedded completed");
		GameProfile loaded = MissionLoader.get.currentProfile;
		Assert.True(loaded.IsAvailable("Checkpoint"));
		Assert.NotNull(loaded.GetMissionArticle("Embedded"));
		Click("Embedded");
		// A completed mission cannot be started again; its paper is shown instead.
		Assert.False(OnScreen("Start mission"));
		Assert.Contains(GUIHost.controls, c => c.image == "Paper 1 top");
		Click("The Checkpoint");
		Click("Start mission");
		Run(0.5f);
		// The level and the globals set in the first mission carry into the next one through the
		// saved profile.
		Assert.Equal(level, Global("g_player_level"));
		Assert.Equal(1f, Global("g_omri_met"));
		Assert.Equal(1f, Global("g_omri_attitude"));

		// The last mission: after its extro come the credits, then the mission choice.
		StartAtMenu();
		LoadProfile("Lea", "Embedded completed");
		Click("The Last Edition");
		Click("Start mission");
		Run(0.5f);
		MissionManager.get.FireMissionEvent("e_article");
		Run(3.5f);
		Click("Submit article");
		Click("Continue");
		Key("escape");
		Run(0.5f);
		Assert.True(OnScreen("Credits"));
		Key("escape");
		Run(0.5f);
		Assert.True(OnScreen("Choose a mission"));
	}

	[Fact]
	public void HelpFreezesTheGameUntilContinue()
	{
		StartMission("The Checkpoint");
		Click("HELP");
		// Help stops game time until Continue restores a time scale of 1.
		Assert.Equal(0f, Time.timeScale);
		Assert.Contains(GUIHost.controls, c => c.text.StartsWith("How to play"));
		Click("Continue");
		Assert.Equal(GameMode.PLAYING, MissionManager.gameMode);
		Assert.Equal(1f, Time.timeScale);
		Assert.Empty(TextBox.textBoxes);
	}

	[Fact]
	public void AFailedMissionCanBeRestartedOrLeftForTheMenu()
	{
		StartMission("The Checkpoint");
		MissionManager.get.FireMissionEvent("e_gameover");
		Run(0.1f);
		Assert.Equal(GameMode.GAMEOVER, MissionManager.gameMode);
		Assert.True(OnScreen("Mission failed"));
		Click("Try again");
		Run(0.5f);
		// "Try again" reloads the mission level (2) and a fresh copy of the mission's scene.
		Assert.Equal(2, Application.loadedLevel);
		Assert.Equal(GameMode.PLAYING, MissionManager.gameMode);
		Assert.NotNull(GameObject.Find("Checkpoint(Clone)"));

		MissionManager.get.FireMissionEvent("e_gameover");
		Run(0.1f);
		Click("Main menu");
		Run(0.1f);
		Assert.Equal(1, Application.loadedLevel);
		Assert.True(OnScreen("Play a mission"));
		// Leaving for the menu after a failure drops the current profile.
		Assert.Null(MissionLoader.get.currentProfile);
	}
}
