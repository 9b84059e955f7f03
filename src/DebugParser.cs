/*
 * Plays a dialogue script as HTML. Each card's question and its replies, shown as links that send
 * ReplyClicked messages, fill the template. The conversation then waits for a click before
 * selecting that reply and advancing.
 */
using UnityEngine;
using System.Collections;

public class DebugParser : MonoBehaviourExt {
	public Script dialogue;
	public Script template;
	public HTMLTexture gt;
	Dialogue.Conversation parser;
	TemplateParser tp;

	void Start () {
		tp = new TemplateParser (template);
		StartCoroutine ("RunConversation", dialogue.ToString());
	}

	IEnumerator RunConversation(string theDialogue) { 
		parser = new Dialogue.Conversation(theDialogue, null);
		for (IEnumerator ienum=parser.Run(); ienum.MoveNext(); ) {
			var card = ienum.Current as Dialogue.Card;
			string links = "";
			for (int i = 0; i < card.replies.Length; i++)
				links += "<h2><a href='" + URLForMessage("ReplyClicked", i.ToString()) + "'>" + card.replies[i] + "</a></h2> ";
			Hashtable data = new Hashtable();
			data["question"] = card.question;
			data["replies"] = links;
			gt.html = tp.Run(data);
			yield return StartCoroutine("WaitForReply");
			if (got_reply>-1)
				card.SelectReply(got_reply);
		}
		gt.html = "";
	}

	int got_reply = -1;
	IEnumerator WaitForReply() {
		while (true)
		{
			// got_reply is reset before waiting, so only a click made after the card is shown
			// counts; the wait polls once per frame.
			got_reply = -1;
			while (got_reply < 0)
				yield return 0;
			Debug.Log ("Wait: Got reply #"+got_reply);
			break;
		}
	}

	void ReplyClicked(string number) {
		Debug.Log ("Got reply #"+number);
		got_reply = int.Parse (number);
	}

	// Update is called once per frame
	void Update () {
	
	}
}
