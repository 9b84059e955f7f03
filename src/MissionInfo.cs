/*
 * Turns mission XML into a static list of MissionInfo entries, one per mission element, in
 * document order. Child elements fill the current entry: title replaces the old value; p, extro1
 * and extro2 append text; each debrief element adds one string to that side's array.
 */
using UnityEngine;
using System.Xml;

//
// Holds the mission data parsed from the mission source script.
// Call SetSourceScript(Script s) to load it.
//
public class MissionInfo
{
	/// <summary>
	/// A new list is made on every parse, so a second SetSourceScript call drops the earlier
	/// missions.
	/// </summary>
	public static System.Collections.ArrayList missions;
	public static Script	missionSource;

	public string title;
	public string id;
	public string description;
	
	public string extro1;
	public string extro2;
	public string[] israeliDebrief;
	public string[] neutralDebrief;
	public string[] palestinianDebrief;
	
	/// <summary>
	/// The debrief arrays start empty, not null, because AddTextString clones the existing array.
	/// </summary>
	public MissionInfo()
	{
		israeliDebrief = new string[0];
		neutralDebrief = new string[0];
		palestinianDebrief = new string[0];
	}
	
	public static void SetSourceScript(Script source)
	{
		// Must be set before parsing, since every error message reads missionSource.name.
		missionSource = source;
		ParseStream(XMLHelper.GetStream(source));
	}
	
	/// <summary>
	/// Every branch must advance the reader, or the loop would never end on that node; an element
	/// read through XmlNodeToInnerHTML is already passed, with no Read of its own.
	/// </summary>
	static void ParseStream(System.IO.Stream s)
	{
		XmlTextReader reader = new XmlTextReader(s);
		reader.WhitespaceHandling = WhitespaceHandling.All;

		missions = new System.Collections.ArrayList();
		
		MissionInfo curMission = null;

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
							// Takes the first id attribute. Reading on from the attribute then
							// moves past the start tag.
							while(reader.MoveToNextAttribute())
							{
								if(reader.Name == "id")
								{
									curMission.id = reader.Value;						
									break;
								}
							}
						}
						// A mission without an id stays in the list; the problem is only logged.
						if(string.IsNullOrEmpty(curMission.id))
							Debug.LogError ( string.Format("Mission does not have an ID tag. {0}:({1},{2})", missionSource.name, reader.LineNumber, reader.LinePosition), missionSource);
						reader.Read();
					}
					else if(reader.Name == "title")
					{
						// A second title in the same mission overwrites the first.
						string title = XMLHelper.XmlNodeToInnerHTML(reader);
						if(curMission == null)
							Debug.LogError ( string.Format("Title is only allowed inside a <Mission> structure. {0}:({1},{2})", missionSource.name, reader.LineNumber, reader.LinePosition), missionSource);
						else
							curMission.title = title;
					}
					else if(reader.Name == "p")
					{
						// Paragraphs are joined with no separator, so p elements One and Two give
						// OneTwo. The field starts null, and null plus a string is just the
						// string.
						string text = XMLHelper.XmlNodeToInnerHTML(reader);
						if(curMission == null)
							Debug.LogError ( string.Format("Description is only allowed inside a <Mission> structure. {0}:({1},{2})", missionSource.name, reader.LineNumber, reader.LinePosition), missionSource);
						else
							curMission.description += text;
					}
					else if(reader.Name == "extro1")
					{
						string text = XMLHelper.XmlNodeToInnerHTML(reader);
						if(curMission == null)
							Debug.LogError ( string.Format("Extro1 is only allowed inside a <Mission> structure. {0}:({1},{2})", missionSource.name, reader.LineNumber, reader.LinePosition), missionSource);
						else
							curMission.extro1 += text;
					}
					else if(reader.Name == "extro2")
					{
						string text = XMLHelper.XmlNodeToInnerHTML(reader);
						if(curMission == null)
							Debug.LogError ( string.Format("Extro2 is only allowed inside a <Mission> structure. {0}:({1},{2})", missionSource.name, reader.LineNumber, reader.LinePosition), missionSource);
						else
							curMission.extro2 += text;
					}
					else if(reader.Name == "israeliDebrief")
					{
						// Each debrief element becomes its own array entry, in document order.
						string text = XMLHelper.XmlNodeToInnerHTML(reader);
						if(curMission == null)
							Debug.LogError ( string.Format("israeliDebrief is only allowed inside a <Mission> structure. {0}:({1},{2})", missionSource.name, reader.LineNumber, reader.LinePosition), missionSource);
						else
							AddTextString(text, ref curMission.israeliDebrief);
					}
					else if(reader.Name == "neutralDebrief")
					{
						string text = XMLHelper.XmlNodeToInnerHTML(reader);
						if(curMission == null)
							Debug.LogError ( string.Format("neutralDebrief is only allowed inside a <Mission> structure. {0}:({1},{2})", missionSource.name, reader.LineNumber, reader.LinePosition), missionSource);
						else
							AddTextString(text, ref curMission.neutralDebrief);
					}
					else if(reader.Name == "palestinianDebrief")
					{
						string text = XMLHelper.XmlNodeToInnerHTML(reader);
						if(curMission == null)
							Debug.LogError ( string.Format("palestinianDebrief is only allowed inside a <Mission> structure. {0}:({1},{2})", missionSource.name, reader.LineNumber, reader.LinePosition), missionSource);
						else
							AddTextString(text, ref curMission.palestinianDebrief);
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
					// Text outside any element that reads it is reported with its position and
					// skipped.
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
	/// Grows the array by one, so ["a"] plus "b" gives a new array ["a","b"] assigned back through
	/// ref. Each call copies the whole array.
	/// </summary>
	static void AddTextString( string text, ref string[] array)
	{
		string[] clone = array.Clone() as string[];
		array = new string[array.Length + 1];
		clone.CopyTo(array, 0 );
		array[array.Length-1] = text;
	}
}
