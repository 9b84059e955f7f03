/*
 * Parses an HTML-like XML script into named cards, each holding statements and replies, then steps
 * through the cards as an enumerator. In a single pass, each h1 starts a card and each h2 starts a
 * reply. A pre block becomes the action of the reply being built, and any other content becomes a
 * conditional statement. Run yields the card named by next and continues only if the caller set
 * next while it was suspended. Helper methods drive NPC animations, switch or pass the talker, and
 * store variables with trust values kept in range.
 */
using System;
using System.Collections;
using System.Xml;
using System.IO;
using System.Text.RegularExpressions;
using System.Text;
using UnityEngine;
using Dialogue;

namespace Dialogue {

  public class Conversation {

    public Hashtable variables;
    public string firstCard = "";
    public string next = "";

    public Conversation(string scriptContents, ConversationAgent i_npc) {
      cards = new Hashtable();
      visited = new Hashtable();
      variables = new Hashtable();
      npc = i_npc;

      // The script text is written into a memory stream and rewound to its start, so the XML
      // reader parses it from the beginning.
      MemoryStream stream = new MemoryStream();

      StreamWriter writer = new StreamWriter(stream);
      writer.Write(scriptContents);
      writer.Flush();
      stream.Seek(0, System.IO.SeekOrigin.Begin);
      ParseStream(stream);
    }

    // Regular expressions to strip out all of the non-inner html from an element.
    // Not supposed to use regular expressions on trees, but seems to work for us.
    private static Regex reCleanupCardName = new Regex(@"^[\s#]+|\s+$", RegexOptions.Compiled | RegexOptions.IgnoreCase);
    /// <summary>
    /// The greedy single-line pattern keeps everything between the first opening tag and the last
    /// closing tag, so "&lt;h2&gt;Yes &lt;b&gt;now&lt;/b&gt;&lt;/h2&gt;" gives "Yes
    /// &lt;b&gt;now&lt;/b&gt;".
    /// </summary>
    private static Regex reInnerHTML
      = new Regex(@"^\s*<([^>]+)>(?<innerHTML>.*)</([^>]+)>\s*$", RegexOptions.Singleline | RegexOptions.IgnoreCase | RegexOptions.Compiled);

    private Hashtable cards;
    private Hashtable visited;
    private ConversationAgent npc;

    public bool Seen(string card) {
      return visited[card] != null && (bool)visited[card] == true;
    }
    public void PlayAnimation(string name) {
      npc.AnimationController.Play(name);
    }
    public void PlayEmotion(string name) {
      npc.AnimationController.PlayEmotion(name);
    }
    public void ChangeTalker(string npcName) {
      ConversationAgent relevantNPC = FindConversationAgent(npcName);
      if (!relevantNPC) {
        Debug.LogWarning("No npc name: " + npcName + " found. Cannot change talker focus");
        return;
      }
      PersPlayer.get.transform.LookAt(relevantNPC.transform);

      ConversationManager.get.npc = relevantNPC;
    }
    public void PassConversation(string npcName) {
      // The current conversation is closed before the named agent queues its talk action, even if
      // no such agent is found.
      ConversationManager.get.ExitConversation();

      ConversationAgent relevantNPC = FindConversationAgent(npcName);

      if (relevantNPC)
        relevantNPC.InitiateConversation();
    }

    private ConversationAgent FindConversationAgent(string npcName) {
      ConversationAgent relevantNPC = null;
      foreach (ConversationAgent agent in NPCManager.get.GetConversationAgents()) {
        // Game object names are lowercased with spaces removed, but npcName is only lowercased, so
        // "Old Tom" matches "oldtom". When names repeat, the first match is kept.
        if (agent.gameObject.name.ToLower().Replace(" ", "").Equals(npcName.ToLower())) {
          if (relevantNPC == null) {
            relevantNPC = agent;
          }
          else {
            Debug.LogError("Multible conversation agents with same name (" + npcName + ") found! Please remove all but one");
          }
        }
      }
      if (relevantNPC == null) {
        Debug.LogError("No conversation agents with the name (" + npcName + ") found! Please fix this.");
      }
      return relevantNPC;
    }
    #region logic
    public void Rewind() {
      next = firstCard;
    }

    public IEnumerator Run() {
      Card card;
      // Each pass looks up the card named by next, records it in CURRENT, clears next and yields.
      // The loop goes on only if the consumer assigned next before resuming, and a card is marked
      // visited only after that resume. An unknown name logs a warning and ends the run.
      while (next != "") {
        card = cards[next] as Card;
        if (card == null) {
          Debug.LogWarning(string.Format("No card named {0}", next));
          break;
        }
        variables["CURRENT"] = next;
        next = "";
        yield return card;
        visited[card.name] = true;
      }
    }

    public IEnumerator GetEnumerator() {
      return Run();
    }
    #endregion


    private void ParseStream(Stream s) {

      XmlTextReader reader = new XmlTextReader(s);
      reader.XmlResolver = null;
      reader.WhitespaceHandling = WhitespaceHandling.All;

      string cardName = "";
      ArrayList statements = new ArrayList(); // <ConditionalHTML>
      ArrayList replies = new ArrayList();    // <Reply>
      string replyStatement = "";
      Action action = null;

      // Read the first node: could be <html> or <body>, or might be <h1>.
      reader.Read();
      while (!reader.EOF) {
        switch (reader.NodeType) {
        case XmlNodeType.Element:
          // Found an element. Decide what to do based on the tag type.
          if (reader.Name == "html" || reader.Name == "body") {
            // Read steps into html and body rather than past them, so their children are handled
            // as top-level nodes.
            reader.Read();
          }
          else if (reader.Name == "head") {
            // The whole head element is consumed by writing it to a null stream.
            XmlSkipNode(reader);
          }
          else if (reader.Name == "h1") {
            // New card section. Need to commit the reply being built and the card being built.
            if (replyStatement != "") {
              // A new h1 first commits the reply and the card still being built, then starts empty
              // lists for the next card.
              replies.Add(new Reply(replyStatement, action));
              replyStatement = "";
              action = null;
            }
            if (cardName != "") {
              // A repeated card name replaces the earlier card.
              cards[cardName] = new Card(this, cardName, statements, replies);
            }
            statements = new ArrayList();
            replies = new ArrayList();
            cardName = ParseH1(reader);
            if (firstCard == "") {
              firstCard = cardName;
            }
          }
          else if (reader.Name == "h2") {
            // Next reply
            if (replyStatement != "") {
              // The previous reply is committed with its action, and the new heading's inner text
              // becomes the reply being built.
              replies.Add(new Reply(replyStatement, action));
              action = null;
            }
            replyStatement = XmlNodeToInnerHTML(reader);
          }
          else if (reader.Name == "pre") {
            string line = XmlNodeToInnerHTML(reader);
            // The handle pairs the card with the index the reply being built will get. On card
            // "intro", a pre after the second h2 sees one committed reply and gets "intro[1]".
            string handle = string.Format("{0}[{1}]", cardName, replies.Count);
            action = new Action(line, handle);
          }
          else {
            // Any other element, tags included, becomes a statement of the card, even when it
            // comes after an h2.
            statements.Add(new ConditionalHTML(XmlNodeToString(reader)));
          }
          break;

        case XmlNodeType.Text:
          statements.Add(new ConditionalHTML(XmlNodeToString(reader)));
          break;

        default:
          // End tags, whitespace and other node types are stepped over here. The branches above
          // need no Read, because WriteNode already moves the reader past the node.
          if (reader.Name == "html" || reader.Name == "body")
            reader.Read(); // skip to next child
          else            
           reader.Read();
          break;
        }
      }

      // The last reply and card have no later h1 to commit them, so they are committed here. A
      // script with no h1 has no cards.
      if (replyStatement != "") {
        replies.Add(new Reply(replyStatement, action));
      }
      if (cardName != "") {
        cards[cardName] = new Card(this, cardName, statements, replies);
      }
      else {
        Debug.LogWarning("No cards found in script file");
      }

      // Be ready to run
      Rewind();
    }

    private static string ParseH1(XmlTextReader reader) {
      return reCleanupCardName.Replace(XmlNodeToInnerHTML(reader), "");
    }

    private static string XmlNodeToInnerHTML(XmlTextReader reader) {
      // If the serialised node does not match, an error is logged and an empty string is returned;
      // as a card name, that leaves the card uncommitted.
      Match m = reInnerHTML.Match(XmlNodeToString(reader));
      if (m.Success) {
        return m.Groups["innerHTML"].Value;
      }
      Debug.LogError("Internal error: Could not extract inner contents of node");
      return "";
    }

    private static string XmlNodeToString(XmlTextReader reader) {
      MemoryStream ms = new MemoryStream();
      XmlTextWriter writer = new XmlTextWriter(ms, new UTF8Encoding());
      // WriteNode copies the node and its children and moves the reader past them.
      writer.WriteNode(reader, true);
      writer.Flush();
      ms.Seek(0, System.IO.SeekOrigin.Begin);
      StreamReader sr = new StreamReader(ms);
      return sr.ReadToEnd();
    }

    private static void XmlSkipNode(XmlTextReader reader) {
      XmlTextWriter writer = new XmlTextWriter(Stream.Null, new UTF8Encoding());
      writer.WriteNode(reader, true);
      writer.Flush();
    }

    #region debugging
    public override string ToString() {
      StringBuilder sb = new StringBuilder();
      foreach (DictionaryEntry de in cards)
        sb.Append(de.Key.ToString()).Append(": ").Append(de.Value.ToString()).Append("\n");
      return sb.ToString();
    }
    public string GetVariables() {
      StringBuilder sb = new StringBuilder();
      foreach (DictionaryEntry de in variables)
        sb.Append(de.Key.ToString()).Append(": ").Append(de.Value.ToString()).Append("\n");
      return sb.ToString();
    }
    public ArrayList GetSortedVariables() {
      ArrayList list = new ArrayList();
      foreach (DictionaryEntry de in variables)
        list.Add(de.Key + ": " + de.Value + "\t(" + de.Value.GetType() + ")");
      list.Sort(new CaseInsensitiveComparer());
      return list;
    }
    #endregion

    #region variables
    public void AssignVariable(string var, object value) {
      // get around XSLT's pain in the ass impersistence of int
      if (value is int) {
        value = (float)(int)value;
      }
      // Any name containing "_trust" is clamped. Assigning 9 to "g_bob_trust" becomes 9f and, if
      // above Utilities.maxTrust, is replaced by it. Values that are not floats pass through
      // unchanged.
      if (var.IndexOf("_trust") != -1) {
        // cap trusts at 5 and -5
        if (value is float) {
          if ((float)value > Utilities.maxTrust) {
            value = Utilities.maxTrust;
          }
          else if ((float)value < Utilities.minTrust) {
            value = Utilities.minTrust;
          }
        }
      }

      variables[var] = value;
    }
    #endregion
  }

}
