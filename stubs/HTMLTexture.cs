// Stands in for an outside HTML-rendering texture and its page template filler (GameMenu,
// DebugParser): nothing is rendered; the page is kept, and a link made by
// MonoBehaviourExt.URLForMessage ("message:<object id>/<method>/<argument>") is followed by sending
// that message to that object.
using System;
using System.Collections;

namespace UnityEngine
{
	public class HTMLTexture : Texture
	{
		public HTMLTexture(int width, int height) { m_Width = width; m_Height = height; }

		public string html { get; set; }
		public string url { get; set; }

		/// Follows a link of the page, as a click on it would.
		public void FollowLink(string link)
		{
			if (!link.StartsWith("message:")) { url = link; return; }
			string[] parts = link.Substring(8).Split(new char[] { '/' }, 3);
			int id = int.Parse(parts[0]);
			foreach (GameObject go in Player.SceneObjects())
				foreach (Component c in go.m_Components)
					if (c.GetInstanceID() == id) { go.SendMessage(parts[1], Uri.UnescapeDataString(parts[2])); return; }
			Debug.LogWarning("No object with id " + id + " for link " + link);
		}
	}

	/// Fills the placeholders {{name}} of a template with the values of a table.
	public class TemplateParser
	{
		readonly string m_Template;

		public TemplateParser(Script template) { m_Template = template != null ? template.text : ""; }

		public string Run(Hashtable data)
		{
			string s = m_Template;
			foreach (DictionaryEntry e in data) s = s.Replace("{{" + e.Key + "}}", e.Value == null ? "" : e.Value.ToString());
			return s;
		}
	}
}
