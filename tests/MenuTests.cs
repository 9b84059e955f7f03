/*
 * Each test reaches the main menu through StartAtMenu on a fresh prefs file, then checks language,
 * profile entry, mission choice and loading by what is drawn and by what MissionLoader and the
 * prefs hold afterwards. The language survives in the prefs, so a second StartAtMenu within one
 * test plays a restart, even though StartAtMenu first puts the static language back to English.
 */
using UnityEngine;
using Xunit;

/// The main menu: language, profiles, mission choice and loading.
public class MenuTests : GameTest
{
	[Fact]
	public void AFlagSwitchesTheMenuToItsLanguageWhichIsKeptForTheNextStart()
	{
		StartAtMenu();
		ClickImage("Danish flag");
		Assert.True(OnScreen("Afslut"));
		Assert.True(OnScreen("Spil en mission"));
		Assert.Equal("Danish", PlayerPrefs.GetString("GCP:Language"));
		ClickImage("German flag");
		Assert.True(OnScreen("Beenden"));

		StartAtMenu();
		// After the restart the menu is German, read back from the prefs.
		Assert.True(OnScreen("Eine Mission spielen"));
		Assert.Equal("German", LocalizationManager.language);
		ClickImage("English flag");
		Assert.True(OnScreen("Quit"));
	}

	[Fact]
	public void ALanguageWithoutHelpOrCreditsUsesTheEnglishOnes()
	{
		StartAtMenu();
		string help = LocalizationManager.get.helpText.text;
		ClickImage("Danish flag");
		Assert.Equal(help, LocalizationManager.get.helpText.text);
		Assert.Equal(LocalizationManager.get.defaultCredits.text, LocalizationManager.get.GetCredits());
	}

	[Fact]
	public void ASingleMissionProfileIsNamedTypedAndCreated()
	{
		StartAtMenu();
		Click("Play a mission");
		Assert.Contains(GUIHost.controls, c => c.text.StartsWith("Hannah Weissman"));
		// The default name "Hannah Weissman" loses "sman" to four backspaces, and of "x*:?y" only
		// x and y are kept, giving "Hannah Weisxy" with 13 characters.
		Type("\b\b\b\bx*:?y");
		Assert.Contains(GUIHost.controls, c => c.text.StartsWith("Hannah Weisxy"));
		Type(new string('a', 40));
		// Only 23 of the 40 a's are kept, so the name stops at 36 characters.
		Assert.Contains(GUIHost.controls, c => c.text.StartsWith("Hannah Weisxy" + new string('a', 23)) && !c.text.Contains(new string('a', 24)));

		// The male box: its button has no text, so it is clicked where its text is drawn.
		ClickAt(Control("Male journalist").rect);
		Assert.Contains(GUIHost.controls, c => c.text.StartsWith("Diwan Massoud"));

		// After the name is deleted and three spaces are typed, "Type a name" is still on screen
		// once it is clicked.
		Type(new string('\b', 20) + "   ");
		Click("Type a name");
		Assert.True(OnScreen("Type a name"));

		// Three backspaces remove the spaces; "Lea" plus "h" with one backspace leaves "Lea", and
		// return creates the profile.
		Type("\b\b\bLea");
		Type("h");
		Key("backspace");
		Key("return");
		Assert.True(OnScreen("Choose a mission"));
		GameProfile profile = MissionLoader.get.currentProfile;
		Assert.Equal("Lea", profile.profileName);
		Assert.False(profile.IsAvailable("Embedded"));
		Assert.True(profile.IsAvailable("Checkpoint"));
		// Creating a single mission profile adds nothing to the saved profile list.
		Assert.Empty(GameProfile.GetProfileList());
	}

	[Fact]
	public void OnlyAnAvailableMissionCanBeChosenAndStarted()
	{
		StartAtMenu();
		Click("Play a mission");
		Click("Create game");
		Assert.True(OnScreen("Embedded"));
		Assert.True(OnScreen("The Last Edition"));
		// Start mission appears only once an available mission is chosen; Embedded does not bring
		// it up.
		Assert.False(OnScreen("Start mission"));

		Click("Embedded");
		Assert.False(OnScreen("Start mission"));

		Click("The Checkpoint");
		// Once chosen, the title is drawn twice, and the description starts with "Every morning".
		Assert.Equal(2, GUIHost.controls.FindAll(c => c.text == "The Checkpoint").Count);
		Assert.Contains(GUIHost.controls, c => c.text.StartsWith("Every morning"));
		Click("Start mission");
		Assert.Equal("Checkpoint", MissionLoader.get.missionPrefab.name);
		Assert.Equal("Checkpoint", MissionLoader.get.currentMissionInfo.id);
	}

	[Fact]
	public void AMissionListWithoutSpacesBetweenItsElementsGivesEveryMissionAndText()
	{
		MissionInfo.SetSourceScript(UtilityTests.Text("MissionList", "<missionlist><mission id=\"Checkpoint\"><title>The Checkpoint</title><p>A</p><p>B</p>"
			+ "<extro1>X</extro1><israeliDebrief>I</israeliDebrief><israeliDebrief>J</israeliDebrief></mission><mission id=\"Martyr\"><title>M</title></mission></missionlist>"));
		MissionInfo checkpoint = (MissionInfo)MissionInfo.missions[0];
		Assert.Equal(2, MissionInfo.missions.Count);
		// Paragraphs are joined without a separator, so "A" and "B" become "AB", and repeated
		// debrief elements become one array.
		Assert.Equal("The Checkpoint AB X", checkpoint.title + " " + checkpoint.description + " " + checkpoint.extro1);
		Assert.Equal(new[] { "I", "J" }, checkpoint.israeliDebrief);
		Assert.Equal("M", ((MissionInfo)MissionInfo.missions[1]).title);
	}

	[Fact]
	public void AMissionIsCreatedChosenAndStartedWithTheMouse()
	{
		StartAtMenu();
		Click("Play a mission");
		ClickAt(Control("Create game").rect);
		ClickAt(Control("The Checkpoint").rect);
		ClickAt(Control("Start mission").rect);
		Run(1);
		Assert.Equal(2, Application.loadedLevel);
		Assert.Equal(GameMode.PLAYING, MissionManager.gameMode);
	}

	[Fact]
	public void ASavedProfileIsLoadedWithItsMissions()
	{
		StartAtMenu();
		GameProfile saved = new GameProfile("Omar", true);
		saved.SetMissionAvailability("Muhammed", true);
		GameProfile.AddProfile("Omar");
		// The profile and its save are written directly and then opened through the menu's load
		// page.
		saved.SaveProfile("Second day");
		LoadProfile("Omar", "Second day");
		Assert.True(OnScreen("Choose a mission"));
		GameProfile profile = MissionLoader.get.currentProfile;
		Assert.Equal("Omar", profile.profileName);
		Assert.True(profile.male);
		Assert.True(profile.IsAvailable("Muhammed"));
		Assert.Equal("Second day", MissionLoader.get.currentSave);
	}

	[Fact]
	public void BackToTheMainMenuClearsTheProfile()
	{
		StartAtMenu();
		Click("Play a mission");
		Click("Create game");
		Assert.NotNull(MissionLoader.get.currentProfile);
		Click("Main menu");
		Assert.True(OnScreen("Quit"));
		Assert.Null(MissionLoader.get.currentProfile);
		// Going back sets the save to an empty string, not null.
		Assert.Equal("", MissionLoader.get.currentSave);
		Assert.False(MissionLoader.get.singleMission);
	}

	[Fact]
	public void ALicenceKeyTypedAtTheMainMenuIsRefused()
	{
		StartAtMenu();
		Type("ABCD-1234-EFGH");
		Key("return");
		// The typed key is not stored, and the menu still works afterwards.
		Assert.Equal("", PlayerPrefs.GetString("GCPLicence"));
		Click("Play a mission");
		Assert.True(OnScreen("Create game"));
		NoErrors();
	}
}
