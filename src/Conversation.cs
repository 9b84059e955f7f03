/*
 * Declares shared enumerations and delegate types for the rest of the program. They cover menu and
 * game modes, GUI and fade states, scripted actions on objects, players and visibility, sprite
 * ids, sound, path smoothing, person attributes and alignment. The file holds no state and no
 * logic. Several enums set explicit numbers, so casting to and from int follows those numbers
 * rather than declaration order.
 */
using System;

/// <summary>
/// The values are not in declaration order: GLOBAL is 0, so default(CoordinateSystem) and any
/// unassigned field hold GLOBAL, not LOCAL.
/// </summary>
public enum CoordinateSystem
{
	LOCAL  = 1,
	GLOBAL = 0,
	OBJECT = 2
}

public enum MenuPlace
{
	mainMenu		= 0,
	chooseMission 	= 1,
	newProfile 		= 2,
	loadProfile 	= 3,
	pressRoom 		= 4,
	loading			= 5
}
/////////////////////////////////////////////////////////////
/* GUI Image State */
public enum ButtonState
{
	/// <summary>
	/// With no explicit values, normal is 0 and therefore the default, hover is 1 and armed is 2.
	/// </summary>
	normal,
	hover,
	armed
}
public enum FadeState
{
	NONE=0,
	FADEOUT = 1,
	FADEIN = 2,
	
}
/////////////////////////////////////////
public enum ManipulateCarsActionType
{
	SHOW,
	HIDE
}
public enum AREA_TRIGGER_TYPE
{
	ENTER,
	EXIT
}
public enum AREA_TRIGGER_CONDITION
{
	NONE,
	IF,
	IF_NOT
}
public enum ActionSequence 
{ 
	TALK,
	SMOKE,
	IDLE,
	GIVE,
	NONE 
}
public enum ObjectActionType 
{
	CREATE,
	DESTROY,
	MOVE,
	ACTIVATE,
	DEACTIVATE,
	SHOW,
	HIDE
}
public delegate void OnBecameVisibleDelegate();
public delegate void OnBecameInvisibleDelegate();

public enum PlayerManipulationType
{
	TELEPORT,
	WALK_TO,
	DEACTIVATE,
	ACTIVATE,
	SHOW,
	HIDE,
	CHANGE_TEXTURE,
	NOTHING
}

public enum VisibilityActionType
{
	FADE_IN,
	FADE_OUT,
	SHOW_PROP,
	HIDE_PROP,
	CHANGE_LOCATOR,
	ENABLE_TALK,
	DISABLE_TALK
}
public enum SoundMode
{ 
	PLAY=0,
	LOOP=1, 
	STOP=2
}
public enum PlayerState
{
	WALK, 
	RUN, 
	TALK, 
	IDLE
}
/// <summary>
/// The explicit values run from 0 to 10 with no gaps, so any stored int in that range casts back to
/// a named member; TALKING, at 0, is the default.
/// </summary>
public enum GameMode
{
	TALKING = 0,
	PLAYING = 1,
	CUTSCENE = 2,
	NOTEBOOK = 3,
	ARTICLE = 4,
	MINIMAP = 5,
	BACKGROUND = 6,
	EXTRO = 7,
	MENU = 8,
	GAMEOVER=9,
	EDITMODE=10
}
public enum GameLevel
{
	kInitialLevel = 0,
	kMenuLevel = 1,	
	kMissionLevel = 2,
}
/// <summary>
/// Ids are grouped in blocks with gaps, such as 10 to 14 and then 20 to 23, so casting an unlisted
/// int like 15 gives a value that no member names. Since malePlayer is 0, default(SpriteName) is
/// malePlayer, not none.
/// </summary>
public enum SpriteName
{
	none = -1,
	malePlayer = 0,
	femalePlayer = 1,
	playerStandIn = 2,
	theInvisibleMan = 3,
	soldier = 10,
	rifleSoldier = 11,
	highPolySoldier = 12, 
	icomander = 13,
	palestinianPoliceMan = 14,
	fatMan = 20,
	fatManAltJacket = 21,
	fatManBlueJacket = 22,
	fatManBeard = 23,
	averageMan = 30,
	averageManVertical = 31,
	technoJew = 32,
	oldMan = 33,
	youngPalestinianMan1 = 34,
	youngPalestinianMan2 = 35,
	youngIsraeliMan1 = 36,
	youngIsraeliMan2 = 37,
	israeliMan1 = 38,
	israeliMan2 = 39,
	youngsterOrange = 40,
	youngsterGreen = 41,
	palBoy1 = 42,
	palBoy2 = 43,
	isrGirl1 = 44,
	isrGirl2 = 45,
	palGirl1 = 46,
	palGirl2 = 47,
	womanBlue = 50,
	womanGreen = 51,
	oldWoman = 52,
	preagnantLady = 53,
	girl = 60,
	girl2 = 61,
	youngIsraeliWoman1 = 62,
	youngIsraeliWoman2 = 63,
	israeliWoman1 = 64,
	israeliWoman2 = 65,
	youngPalestinianWoman1 = 66,
	youngPalestinianWoman2 = 67,
	mufti = 70,
	muftiHat = 71,
	hasidim = 72,
	cityOfficial = 73,
	amir = 80,
	sharif = 81,
	omar = 82,
	terrorist = 83,
	suicideBomber = 84,
	checkPointTerrorist = 85,
	vanGreen = 90,
	armyJeep = 91,
	palestinianTaxi = 92,
	israeliTaxi = 93,
	ambulance = 94,
	redMercedes = 95,
	blackMercedes = 96,
	israeliAmbylance = 97,
	khaled = 100,
	nabil = 101,
	roi = 102,
	omri = 103,
	mordechai = 104,
	leah = 105,
	baz = 106,
	shakil = 107,
	muhammed = 108,
	yaphet = 109,
	benyamin = 110,
	yair = 111,
	editor = 120,
	fakeContact = 121,
	jeanPierre = 122,
	hushna = 123,
	affanAlAssar = 124,
	ragdoll_averageMan = 150,
	ragdoll_editor = 151,
	ragdoll_girl = 152,
	ragdoll_girlPonnytale = 153,
	ragdoll_iComander = 154,
	ragdoll_omri = 155,
	ragdoll_technoJew = 156,
	ragdoll_youngIsraeliMan1 = 157,
	ragdoll_youngIsraeliMan2 = 158,
	ragdoll_seriousGuy = 159,
	ragdoll_yaphet = 160,
	brick = 200
}

public enum TextureTag
{
	BODY,
	HIGH_HEAD,
	LOW_HEAD
}

public enum LAYER
{
	DEFAULT, 
	BODY, 
	HEAD,
	EYES,
	EYE_REGION,
	MOUTH
}

public enum SoundTrack
{
	NONE = 0,
	INTRO = 1,
	MAINMENU=2,
	DEBRIEF=3,
	EXTRO=4,
	CREDITS=5
}
/// <summary>
/// The members are declared out of numeric order, so comparing by value puts none (1) below minimal
/// (5) and medium (10) below lot (20); default(PathSmoothing) is max, which is 0.
/// </summary>
public enum PathSmoothing
{
	max = 0,
	lot = 20,
	medium = 10,
	minimal = 5,
	none = 1,
	lotsAndLots = 100,
	ignoreCosts = -1
}
public enum TurnDirection
{
	LEFT,
	RIGHT
}

public enum FadeType
{
	FADE_OUT,
	FADE_IN
}
/// <summary>
/// Each member is a distinct power of two, so values combine with |; for example MALE | ADULT |
/// SOLDIER is 1 + 4 + 256 = 261, and membership is tested with &amp;.
/// </summary>
[FlagsAttribute]
public enum PersonAttributes
{
	NONE = 0,
	MALE = 1,
	FEMALE = 2,
	ADULT = 4,
	CHILD = 8,
	ISRAELI = 16,
	PALESTINIAN = 32,
	IMAM = 64,
	RABBI = 128,
	SOLDIER = 256
}

public delegate void ConversationEventHandler(object sender, ConversationEventArgs e);
public delegate void PathResultDelegate(NavigationPath p);

/// <summary>
/// The sign gives the side: PALESTINIAN is -1, ISRAELI is 1, and NEUTRAL is 0, which is also the
/// default.
/// </summary>
public enum Alignment
{
	PALESTINIAN = -1,
	NEUTRAL = 0,
	ISRAELI = 1
}
public delegate void MissionEventHandler(object sender, string name);
