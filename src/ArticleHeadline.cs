/*
 * Loads per-mission headlines from an XML asset into a static list and serves them by mission and
 * headline position. SetSourceScript stores the asset and parses it at once, so Get only works
 * after it has run. ParseStream walks the reader node by node. A <mission> element starts a new
 * entry, each <headline> is appended to the latest entry in file order, and <headlinelist> is
 * stepped into. Other elements, bare text and unexpected node types are logged and stepped over,
 * so one bad node does not stop the parse.
 */
using System.Collections;
using System.Xml;
using UnityEngine;

/// <summary>
/// A helper component for storing headlines xml-file
/// </summary>
public class ArticleHeadline
{
    /// <summary>
    /// Taken from the mission's id attribute; stays null when the attribute is missing, which
    /// ParseStream reports.
    /// </summary>
    private string id;
    /// <summary>
    /// Headline strings in file order; the position here is the headlineNo that Get takes.
    /// </summary>
    private ArrayList headlines = new ArrayList();

    /// <summary>
    /// The file containing headlines
    /// </summary>
    public static Script headlinesSource = null;
    /// <summary>
    /// One entry per &lt;mission&gt;, indexed by its position in the file, not by its id; the
    /// second &lt;mission&gt; in the file is index 1.
    /// </summary>
    static ArrayList missionHeadlines = new ArrayList();

    /// <summary>
    /// Sets the file containing headline articles
    /// </summary>
    /// <param name="source">the file containing headline articles</param>
    public static void SetSourceScript(Script source)
    {
        headlinesSource = source;
        // headlinesSource is assigned first because ParseStream uses its name and object in every
        // log message.
        ParseStream(XMLHelper.GetStream(headlinesSource));
    }

    /// <summary>
    /// Gets the headline
    /// </summary>
    /// <param name="missionIdx">mission number</param>
    /// <param name="headlineNo"></param>
    /// <returns>the headline</returns>	
    public static string Get(int missionIdx, int headlineNo)
    {
        // Both arguments are zero-based positions; the ArrayList indexer throws
        // ArgumentOutOfRangeException when either is out of range, e.g. Get(2, 0) with only two
        // missions loaded.
        ArticleHeadline missionHeadline = (ArticleHeadline)missionHeadlines[missionIdx];
        return (string)missionHeadline.headlines[headlineNo];
    }

    static void ParseStream(System.IO.Stream s)
    {
        XmlTextReader reader = new XmlTextReader(s);
        // With no resolver, external DTDs and entities referenced by the file are not fetched.
        reader.XmlResolver = null;

        // Whitespace then arrives as its own node type, which the Whitespace case ignores.
        reader.WhitespaceHandling = WhitespaceHandling.All;
        // A fresh list, so loading a second source replaces the earlier missions rather than
        // appending to them.
        missionHeadlines = new ArrayList();
        ArticleHeadline mission = null;

        // Primes the reader on the first node; after that, each loop pass advances exactly once.
        reader.Read();
        while (!reader.EOF)
        {
            switch (reader.NodeType)
            {
                // Structural nodes carry nothing to store; they break to the single Read at the
                // bottom of the loop.
                case XmlNodeType.Whitespace:
                case XmlNodeType.EndElement:
                case XmlNodeType.Comment:
                case XmlNodeType.XmlDeclaration:
                    break;
                
                case XmlNodeType.Element:
                    if (reader.Name == "mission")
                    {
                        // Added before the id is read, so a mission with no id still takes its
                        // position and later headlines still attach to it.
                        mission = new ArticleHeadline();
                        missionHeadlines.Add(mission);
                        if (reader.HasAttributes)
                        {
                            // Stops at the id attribute; the reader is left on that attribute, and
                            // the Read below moves on to the next node after the element.
                            while (reader.MoveToNextAttribute())
                            {
                                if (reader.Name == "id")
                                {
                                    mission.id = reader.Value;
                                    break;
                                }
                            }
                        }

                        // A missing or empty id is only logged; the mission stays in the list.
                        if (string.IsNullOrEmpty(mission.id))
                        {
                            Debug.LogError(string.Format("Mission does not have an ID tag. {0}:({1},{2})", headlinesSource.name, reader.LineNumber, reader.LinePosition), headlinesSource);
                        }

                        //HACK: skip over the content (i.e. eat the <mission>)
                        reader.Read();
                    }
                    else if (reader.Name == "headline")
                    {
                        // The content is taken before the check for an open mission, so a
                        // misplaced <headline> goes through the same reader call and only its text
                        // is dropped.
                        string content = XMLHelper.XmlNodeToInnerHTML(reader);
                        if (mission == null)
                        {
                            Debug.LogError(string.Format("<headline> is only allowed inside a <Mission> structure. {0}:({1},{2})", headlinesSource.name, reader.LineNumber, reader.LinePosition), headlinesSource);
                        }
                        else
                        {
                            mission.headlines.Add(content);
                        }
                    }
                    else if (reader.Name == "headlinelist")
                    {
                        // Stepping into the wrapper lets its <mission> children be parsed as if
                        // they were top level.
                        reader.Read();
                    }
                    else
                    {
                        // Logged as information rather than as an error; only the start tag is
                        // skipped, so child nodes are still visited on later passes.
                        Debug.Log(string.Format("Unknown element: {0}:({1},{2})", reader.Name, reader.LineNumber, reader.LinePosition), headlinesSource);
                        reader.Read();
                    }
                    // Each branch has advanced the reader once (a headline through WriteNode) and
                    // continue skips the Read at the end of the loop, so no node is read twice.
                    continue;

                case XmlNodeType.Text:
                    Debug.LogError(string.Format("Bare text is only valid inside <p> tags. {0}:({1},{2})", headlinesSource.name, reader.LineNumber, reader.LinePosition), headlinesSource);
                    reader.Read();
                    continue;
                
                default:
                    // Catches node types that no case names, such as CDATA or processing
                    // instructions.
                    Debug.LogError(string.Format("Unexpected tag type {0}. {1}:({2},{3})", reader.NodeType, headlinesSource.name, reader.LineNumber, reader.LinePosition), headlinesSource);
                    reader.Read();
                    continue;
            }
            // Reached only by the ignored node types, because every other branch reads and
            // continues.
            reader.Read();
        }
    }
}
