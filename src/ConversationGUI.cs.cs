/*
 * Draws a fixed-size conversation window near the top of the screen. It shows the current
 * question, an optional quote button, and one button per stored reply. Replies and their values
 * live in static parallel lists filled through ClearReplies and AddReply. Clicking a reply sends
 * "ReplyClicked" with its value to messageHandler.
 */
using UnityEngine;
using System.Collections;
	
public class ConversationGUI : GUIBehaviour
{
   public GUIStyle questionStyle;
   public GUIStyle replyStyle;
   public GUIStyle windowStyle;

	/// <summary>
	/// Parallel lists: replies[i] is paired with values[i].
	/// </summary>
	private static ArrayList replies = new ArrayList();
	private static ArrayList values = new ArrayList();
	private static Vector2 s_ScrollPos = Vector2.zero;
   public static string question;
   
   public static void ClearReplies()
   {
      replies.Clear ();
      values.Clear();
   }

   public static void AddReply(string s, int idx)
   {
      // An empty text adds to neither list, so the lists stay aligned.
      if ( s != "" )
      {
         replies.Add(s);
         values.Add(idx);
      }
   }
   
   [ContextMenu("Debug")]
   public void Deb()
   {
      foreach(string s in replies)
      {
         Debug.Log (s);
      }
   }

	static public GameObject messageHandler;
	
	private string lastQuestion;
   
   public void DoGUI()
	{
	   float ww = 520;
	   float wh = 226;
	   // Centres a 520-wide window: on a 1280-wide screen, x = 640 - 260 = 380.
	   Rect wr = new Rect(Screen.width  / 2 - ww / 2, 26, ww, wh);
	   
		GUILayout.BeginFixedWindow(wr, "", windowStyle);
			// Scrolls back to the top whenever a new question appears.
			if ( question != lastQuestion )
			{
				s_ScrollPos = Vector2.zero;
				lastQuestion = question;
			}
			if (GUILayout.BeginScrolling(ref s_ScrollPos))
			{
				GUILayout.Label(question, questionStyle);
				
				
				
				// A quote can be taken when the card has one, the player doesn't hold it yet, and
				// the player is under Utilities.maxQuotes.
				bool canReceiveQuote = (ConversationManager.get.GetCard.quote != null && !QuoteManager.get.HasQuote(ConversationManager.get.GetCard.quote) && QuoteManager.get.currentQuoteNumber < Utilities.maxQuotes);
				
				if (ConversationManager.get.GetCard.quote != null && ConversationManager.get.GetCard.quote .quote != "")
				{
					GUILayout.Horizontal();
					GUILayout.FlexiSpace();
					// The skin is shared, so the original colour is restored after the button.
					Color col = GUI.skin.button.normal.textColor;
					if (OverlayGUI.flashQuote)
					{
						GUI.skin.button.normal.textColor = OverlayGUI.flashingColor;
					}
					// The label reads like "Quote (2/5)". The button is still drawn when the quote
					// can't be taken, but with the disabled style and no effect.
					if ( GUILayout.ActionButton( Local.STR["Quote"] + string.Format(" ({0}/{1})",QuoteManager.get.currentQuoteNumber,Utilities.maxQuotes), (canReceiveQuote ? "Button" : "DisabledButton"),GUILayout.MinWidth(180)) )
					{
						if (canReceiveQuote)
						{
							OverlayGUI.flashQuote = false;
							QuoteManager.get.AddQuote(ConversationManager.get.GetCard.quote);
							
							// The take-quote animation starts only while the talk animation is
							// playing.
							if (PersPlayer.get.AnimationController.IsPlaying(PersPlayer.get.talkAnimation))
							{
								PersPlayer.get.StartCoroutine("PlayTakeQuote");
							}
						}
					}
					GUILayout.End();
					GUI.skin.button.normal.textColor = col;
				}
				
				
				int idx = 0;
				foreach ( string s in replies )
				{
				   if (GUILayout.ActionButton(s, replyStyle))
				   {
		             // Concatenating with "" turns the boxed int into a string message argument.
		             messageHandler.SendMessage( "ReplyClicked", "" + values[idx] );
				   }
				   idx++;
				}
			}
			GUILayout.EndScrolling();
		GUILayout.EndWindow();
	}

}
