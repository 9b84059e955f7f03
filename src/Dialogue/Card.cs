/*
 * Presents one dialogue card: renders the question and reply fragments against the shared
 * conversation state, pulls an optional $-delimited quote out of the question, and passes the text
 * to the NPC animation and the conversation GUI. SelectReply later runs the chosen reply's action.
 * quote is only set by SetupCard. Reply indices given to the GUI match the m_Replies indices
 * SelectReply uses.
 */
using System;
using System.Collections;
using System.Text;
using UnityEngine;

namespace Dialogue
{
	public class Card

	{
		private Conversation state;
		public string name;
		private ConditionalHTML[] m_Question;
		private Reply[] m_Replies;
		public Quote quote;
	
		// Constructor
		public Card(Conversation inState,string inName,ArrayList inQuestion,ArrayList inReplies) {
			state = inState;
			name = inName;
			// ArrayList.ToArray throws if a list holds an element of another type.
			m_Question = (ConditionalHTML[]) inQuestion.ToArray(typeof(ConditionalHTML));
			m_Replies = (Reply[]) inReplies.ToArray(typeof(Reply));
		}
	
		// Properties
		public string question
		{
			get {
				// Fragments whose condition fails render as empty strings, so the question joins
				// only the passing fragments.
				StringBuilder b = new StringBuilder();
				foreach (ConditionalHTML text in m_Question) {
					b.Append(text.RenderHTML(state));
				}
				return b.ToString();
			}
		}
	
		public string[] replies
		{
			get {
				// Keeps one entry per reply, empty when its condition fails, so positions stay
				// aligned with m_Replies for SelectReply.
				string[] allReplies = new string[m_Replies.Length];
				for (int i=0; i<m_Replies.Length; i++) {
					allReplies[i] = m_Replies[i].RenderHTML(state);
				}
				return allReplies;
			}
		}
		
		public void SetupCard (MonoBehaviourExt messageHandler, ConversationAgent npc)
		{
			Log.Space("Conversations");
			Log.WriteLine("Showing card: "+name,1,"Conversations");
			Log.WriteLine("Variables are: "+name,2,"Conversations");
			Log.WriteLine("Card: "+name,1,"Conversations (short)");
			
			var vars = state.GetSortedVariables();
			foreach (string vName in vars) {
				Log.WriteLine(vName,3,"Conversations");
			}
			
			string q = Utilities.InsertPlayerName(question);
			// Cuts the quote markup out of q and stores the parsed quote before q is spoken or
			// shown.
			GenerateQuote(ref q);
			
			npc.AnimationController.Speak(q);
			ConversationManager.get.AdvanceTalk();
			
			ConversationGUI.question = Utilities.Prune(q.Replace("<p>","").Replace("</p>",""));

			
			
			Log.WriteLine("Question is:",2,"Conversations");
			Log.WriteLine(q.Replace("<p>","").Replace("</p>",""),3,"Conversations");
			
			if (quote != null && quote.HasValue()) {
				Log.WriteLine("Quote is:",2,"Conversations");
				Log.WriteLine(quote.quote,3,"Conversations");
			}
					
			ConversationGUI.ClearReplies();
			int index = 0;
			// Empty replies are still added, so each GUI index equals its m_Replies index.
			foreach (string reply in replies) {
				ConversationGUI.AddReply(Utilities.Prune(Utilities.InsertPlayerName(reply)), index);
				index++;
			}
			ConversationGUI.messageHandler = messageHandler.gameObject;
			
			Log.WriteLine("Replies are:",2,"Conversations");

			foreach (string text in replies) {
				if (text != "") {
					Log.WriteLine(text,3,"Conversations");
				}
			}
		}
		
		/// <summary>
		/// Splits on '$'. Six parts give a quote with three ints, seven parts add one more string
		/// field, two parts (a single '$') give an empty quote, and one part (no '$') a generic quote.
		/// Any other count is only warned about. The text from the first '$' to the last one it
		/// counts is cut out of s.
		/// </summary>
		void GenerateQuote (ref string s)
		{
			if (s != "") {
			char[] delimiter = {'$'};
			string[] t = s.Split (delimiter);
			// With three, four, five, or eight or more parts no quote is built and quote keeps its
			// earlier value, though the '$' span is still cut out.
			if (t.Length != 1 && t.Length != 6 && t.Length != 7 && t.Length != 2) {
				Debug.LogWarning ("Wrong quote format detected in \"" + s + "\". Removing");
			}
			// Example: "Hi $a$1$2$3$ there" splits into six parts, giving Quote("a", 1, 2, 3, npc
			// name) and leaving "Hi  there". The number parts must be integers or int.Parse
			// throws.
			if (t.Length == 6) {
				quote = new Quote (t [1], int.Parse (t [2]), int.Parse (t [3]), int.Parse (t [4]), ConversationManager.get.npc.name);
			} else if (t.Length == 7) {
				quote = new Quote (t [1], int.Parse (t [2]), int.Parse (t [3]), int.Parse (t [4]), t [5], ConversationManager.get.npc.name);
			} else if (t.Length == 1) {
				// No '$': the first three and last four characters are dropped, so s must have at
				// least seven characters.
				string temp = s.Remove(0, 3);
				temp = temp.Remove(temp.Length-4, 4);
				quote = new Quote(ConversationManager.get.npc.npcName + " " + Local.STR["GenericQuote"] + "\"" + temp + "\"", 0, 0, 0, ConversationManager.get.npc.npcName);
			} else if (t.Length == 2) {
				quote = new Quote("", 0, 0, 0, ConversationManager.get.npc.npcName);
			}
			
			if(t.Length>1)
			{
					int start = s.IndexOf("$");
					int i = start;
					if(t.Length > 2)
					{
						// Steps to the last '$': six parts mean five '$', and four steps move i
						// from the first to the fifth.
						for(int y =0; y < t.Length - 2; y++)
						{
							i = s.IndexOf("$", (i + 1));
						}
					}
				
					s =  s.Remove(start, i-start+1);
			}
			}
			else {
				Debug.LogError("No valid responses on card " + name + "!");
			}
		}
		
		
	
		/// <summary>
		/// i must be a valid reply index; the reply is rendered again for the log before its action
		/// runs against the state.
		/// </summary>
		public void SelectReply(int i) {
			Log.WriteLine("Selected reply was:",2,"Conversations");
			Log.WriteLine(replies[i],3,"Conversations");
			m_Replies[i].action.Run(state);
		}
	}
}
