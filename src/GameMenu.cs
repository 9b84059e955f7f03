/*
 * Runs the mission menu and the hand-off into a mission, and persists across scene loads. Awake
 * parses the XML in missionSource into a list of missions and then loads scene 1. When scene 1
 * arrives, OnLevelWasLoaded finds the menu objects and fills the list texture with one link per
 * mission. Picking a link calls OnSelectMission, which fills and shows the info panel. Its start
 * link calls OnStartMission, which picks the prefab named by the mission id and starts a timed
 * Invoke chain: LoadMission, then LoadMission2 one second later, then ClickStart 0.1 s after scene
 * 2 is requested.
 */
using UnityEngine;
using System.Collections;
using System.Xml;

public class GameMenu : MonoBehaviourExt {

	/// <summary>
	/// Nested, so inside GameMenu the name MissionInfo means this type and not the top-level class.
	/// description starts null and is built up from p elements.
	/// </summary>
	class MissionInfo {
		public string title;
		public string id;
		public string description;
	}
	
	/// <summary>
	/// Filled in document order by ParseStream and read by OnLevelWasLoaded and OnSelectMission.
	/// </summary>
	System.Collections.ArrayList	missions;
	public Script			missionSource;
	public Script			missionListTemplate;		// The text for the HTML template
	public Script			missionInfoTemplate;		// The text for the HTML formatting of an individual description
	public GameObject[]		missionPrefabs;				// The mappings between ID names and actual levels

	GUITexture				missionList;				// The HTML Texture on the screen to the left
	GUITexture				missionInfo;
	GUITexture				missionDescription;
	GUIText					clickToBegin;
	
	/// <summary>
	/// Chosen by OnStartMission; LoadMission and CreateMission both read it later in the Invoke
	/// chain.
	/// </summary>
	GameObject				missionPrefab;
	/// <summary>
	/// Keeps "Undefined" unless the source has a playMissionButton element.
	/// </summary>
	private string			playMissionButtonText = "Undefined";
	
	/// <summary>
	/// Each Awake points this at the newest instance.
	/// </summary>
	public static GameMenu get;

	void Awake () {
		// ClickStart leaves timeScale at 0; a new instance sets it back to 1.
		Time.timeScale = 1.0f;

		DontDestroyOnLoad(this);
		get = this;
		if (missionSource != null)
		{
			// ParseStream needs a Stream, so the text is written into memory. The Seek back to 0
			// is required, or the reader would start at the end and find no nodes.
			System.IO.MemoryStream output = new System.IO.MemoryStream();
			System.IO.StreamWriter sw = new System.IO.StreamWriter(output);
			sw.Write(missionSource.text);
			sw.Flush();
			output.Seek(0, System.IO.SeekOrigin.Begin);
			
			ParseStream(output);
		}
		else
		{
			Debug.LogError("You have to attach a text file to the missionSource parameter", this);
		}

		// A zero delay still defers the scene load until after Awake has returned.
		Invoke("LoadMenu", 0);
	}		
	
	void OnLevelWasLoaded(int level) {
		// Reaching scene 0 sends the game straight on to the menu in scene 1.
		if(level == 0)
		{
			Invoke("LoadMenu", 0);
			return;
		}
		
		if(level == 1)
		{
			HookupToMenu();
			
			string links = "";
			// For a mission with id m1 and title Intro, this adds one h2 link titled Intro whose
			// target comes from URLForMessage("OnSelectMission", "m1").
			foreach (MissionInfo info in missions)
			{
				links += "<h2><a href='" + URLForMessage("OnSelectMission", info.id) + "'>" + info.title + "</a></h2> ";
			}
			
			if(missionListTemplate == null)
				Debug.LogError("You need to attach the HTML template to the GameMenu list", this);
			
			TemplateParser template = new TemplateParser(missionListTemplate);

			Hashtable data = new Hashtable();
			data["text"] = links;
			
			((HTMLTexture)missionList.texture).html = template.Run(data);
			
			// The info panel waits off-screen until a mission is picked; ShowMissionInfo moves it
			// back to the origin.
			missionInfo.transform.position = new Vector3(100,100,0);
		}
	}
	
	void HookupToMenu()
	{
		missionPrefab = null;
		// A leading slash finds only root objects with that name. If one is absent, Find returns
		// null and the GetComponent call throws.
		missionInfo			  = (GUITexture)GameObject.Find("/MissionInfo").GetComponent(typeof(GUITexture));
		missionList			  = (GUITexture)GameObject.Find("/MissionList").GetComponent(typeof(GUITexture));
		missionDescription	  = (GUITexture)GameObject.Find("/MissionDescription").GetComponent(typeof(GUITexture));		
		// DontDestroyOnLoad on a component keeps its whole GameObject, so LoadMission2 and
		// ClickStart can still reach the description and the prompt after scene 2 loads.
		DontDestroyOnLoad(missionDescription);
		clickToBegin  		  = (GUIText)GameObject.Find("/ClickToBegin").GetComponent(typeof(GUIText));
		missionDescription.transform.position = new Vector3(100,100,100);
		DontDestroyOnLoad(clickToBegin);
		clickToBegin.gameObject.active = false;
	}
	
	void ParseStream(System.IO.Stream s)
	{
		XmlTextReader reader = new XmlTextReader(s);
		reader.WhitespaceHandling = WhitespaceHandling.All;

		// Each parse replaces the list instead of adding to it.
		missions = new System.Collections.ArrayList();
		
		MissionInfo curMission = null;

		// Every branch must leave the reader on a later node, or the loop would handle the same
		// node forever.
		reader.Read();
		while(! reader.EOF)
		{
			switch(reader.NodeType)
			{
				case XmlNodeType.Whitespace:
				case XmlNodeType.EndElement:
				case XmlNodeType.XmlDeclaration:
					// Stay silent
					reader.Read();
					break;
				case XmlNodeType.Element:
					if(reader.Name == "mission")
					{
						curMission = new MissionInfo();
						missions.Add(curMission);
						if(reader.HasAttributes)
						{
							// The scan stops at the first id attribute. The later Read moves from
							// that attribute to the node after the start tag.
							while(reader.MoveToNextAttribute())
							{
								if(reader.Name == "id")
								{
									curMission.id = reader.Value;						
									break;
								}
							}
						}
						// A mission without an id is still kept in the list; the problem is only
						// logged.
						if(string.IsNullOrEmpty(curMission.id))
							Debug.LogError ( string.Format("Mission does not have an ID tag. {0}:({1},{2})", missionSource.name, reader.LineNumber, reader.LinePosition), missionSource);
						reader.Read();
					}
					else if(reader.Name == "title")
					{
						string title = XmlNodeToInnerHTML(reader);
						if(curMission == null)
							Debug.LogError ( string.Format("Title is only allowed inside a <Mission> structure. {0}:({1},{2})", missionSource.name, reader.LineNumber, reader.LinePosition), missionSource);
						else
							curMission.title = title;
					}
					else if(reader.Name == "playMissionButton")
					{
						// WriteNode inside XmlNodeToInnerHTML moves the reader past the whole
						// element, so this branch, like title and p, makes no Read call of its own.
						playMissionButtonText = XmlNodeToInnerHTML(reader);
					}
					else if(reader.Name == "p")
					{
						// Each p is wrapped in its own tag and appended. A null description plus a
						// string is just the string, so the first paragraph needs no special case.
						string text = XmlNodeToInnerHTML(reader);
						if(curMission == null)
							Debug.LogError ( string.Format("Title is only allowed inside a <Mission> structure. {0}:({1},{2})", missionSource.name, reader.LineNumber, reader.LinePosition), missionSource);
						else
							curMission.description += "<p>" + text + "</p>";
					}
					else if(reader.Name == "missionlist")
					{
						//just skip
						reader.Read();
					}
					else
					{
						Debug.LogError( string.Format("Unexpected tag type {0}. {1}:({2},{3})", reader.Name, missionSource.name, reader.LineNumber, reader.LinePosition), missionSource);
						reader.Read();
					}
					break;
				case XmlNodeType.Comment:
					// Ignore comments
					reader.Read();
					break;
				case XmlNodeType.Text:
					// Text that sits outside p, title or playMissionButton is reported with its
					// position and then skipped.
					Debug.LogError( string.Format("Bare text is only valid inside <p> tags. {0}:({1},{2})", missionSource.name, reader.LineNumber, reader.LinePosition), missionSource);
					reader.Read();
					break;
				default:
					Debug.LogError( string.Format("Unexpected tag type {0}. {1}:({2},{3})", reader.NodeType, missionSource.name, reader.LineNumber, reader.LinePosition), missionSource);
					reader.Read();
					break;
			}
		}
	}
	
	/// <summary>
	/// Singleline lets the dot span line breaks, and the greedy group runs to the last closing tag.
	/// So &lt;title&gt;Go &lt;b&gt;now&lt;/b&gt;&lt;/title&gt; gives Go &lt;b&gt;now&lt;/b&gt;. An
	/// empty element written back as &lt;p /&gt; has no end tag and does not match.
	/// </summary>
	static System.Text.RegularExpressions.Regex reInnerHTML = new System.Text.RegularExpressions.Regex(@"^\s*<([^>]+)>(?<innerHTML>.*)</([^>]+)>\s*$", System.Text.RegularExpressions.RegexOptions.Compiled|System.Text.RegularExpressions.RegexOptions.IgnoreCase|System.Text.RegularExpressions.RegexOptions.Singleline);
	static string XmlNodeToInnerHTML(XmlTextReader reader)
	{
		System.Text.RegularExpressions.Match match = reInnerHTML.Match(XmlNodeToString(reader));
		if(match.Success)
			return match.Groups["innerHTML"].Value;
		// On no match the caller gets an empty string, so a bad title becomes an empty link.
		Debug.LogError("Internal error: Could not extract inner contents of node");
		return "";
	}
	
	static string XmlNodeToString(XmlTextReader reader)
	{
		System.IO.MemoryStream output = new System.IO.MemoryStream();
		XmlTextWriter writer = new XmlTextWriter(output, new System.Text.UTF8Encoding());

		// Passing true also writes default attributes. The serialized element is then read back
		// from the start of the stream.
		writer.WriteNode(reader, true);
		writer.Flush();
		output.Seek(0, System.IO.SeekOrigin.Begin);
		
		System.IO.StreamReader sr = new System.IO.StreamReader(output);
		return sr.ReadToEnd();
	}
	
	/// <summary>
	/// Finds the mission by a linear scan on id. It fills the info template with the description, a
	/// start link that sends the same id to OnStartMission, and the button text.
	/// </summary>
	void OnSelectMission(string missionID)
	{
		MissionInfo info = null;
		foreach (MissionInfo i in missions)
		{
			if(i.id == missionID)
			{
				info = i;
				break;
			}
		}
		TemplateParser template = new TemplateParser(missionInfoTemplate);

		Hashtable data = new Hashtable();
		data["text"] = info.description;
		data["beginMissionURL"] = URLForMessage("OnStartMission", info.id);
		data["beginMission"] = playMissionButtonText;
		
		((HTMLTexture)missionInfo.texture).html = template.Run(data);

		ShowMissionInfo();
	}

	void DisplayMenu()
	{
	}

	public void LoadMenu()
	{
		Application.LoadLevel(1);
	}

	void OnStartMission(string missionID)
	{
		missionPrefab = null;
		// The prefab's GameObject name must equal the mission id, and the first match wins. With
		// no match, the method logs and returns before any scene change.
		foreach (GameObject gameObject in missionPrefabs)
		{
			if(gameObject.name == missionID)
			{
				missionPrefab = gameObject;
				break;
			}
		}
		
		if(missionPrefab == null)
		{
			Debug.LogError( string.Format("Unable to locate mission prefab '{0}'", missionID), this);
			return;
		}
		
		Invoke("LoadMission", 0);
	}
	
	/// <summary>
	/// Over fadeOut seconds the plane's alpha rises linearly from 0 towards 0.5; with 0.4 s, alpha
	/// is 0.25 at 0.2 s. The plane is kept through the coming scene load.
	/// </summary>
	System.Collections.IEnumerator FadeOut(float fadeOut)
	{
		float start = Time.time;
		GameObject fadeoutPlane = GameObject.Find("/FadeoutPlane");
		DontDestroyOnLoad(fadeoutPlane);
		fadeoutPlane.transform.position = new Vector3(0.5f, 0.5f, 999);
		fadeoutPlane.active = true;
		GUITexture tex = (GUITexture)fadeoutPlane.GetComponent(typeof(GUITexture));
		
		//fade towards black only
		while(Time.time - start < fadeOut)
		{
			tex.color = new Color(0,0,0,(Time.time - start) / fadeOut * 0.5f);
			yield return 0;
		}
	}	

	/// <summary>
	/// This step sets the briefing url from the prefab name, plays the description animation and
	/// starts the 0.4 s fade. One second later LoadMission2 loads scene 2.
	/// </summary>
	void LoadMission()
	{
		((HTMLTexture)missionDescription.texture).url = "MissionBriefings/" + missionPrefab.name + ".html";
		missionDescription.animation.Play();
		
		StartCoroutine("FadeOut", .4f);
		
		Invoke("LoadMission2", 1);
	}
	
	void LoadMission2()
	{
		missionDescription.animation.Stop();
		Application.LoadLevel(2);
		// Waiting past the load means the prefab is created in scene 2, not in the scene being
		// unloaded.
		Invoke("ClickStart", 0.1f);
	}
	
	void ClickStart()
	{
		CreateMission();
	
		// A timeScale of 0 freezes scaled time, so the mission stays paused behind the click
		// prompt until something changes timeScale again.
		Time.timeScale = 0;
		clickToBegin.gameObject.active = true;
	}
	
	void CreateMission()
	{
		Instantiate(missionPrefab);
		
		// Runs after Instantiate, so score keepers that come with the new prefab are initialized
		// along with any already in the scene.
		foreach(MissionScoreKeeper score in UnityEngine.Object.FindObjectsOfType(typeof(MissionScoreKeeper)))
		{
			score.Initialize();
		}
	}
	
	void ShowMissionInfo()
	{
		missionInfo.transform.position = new Vector3(0,0,0);
	}
}
