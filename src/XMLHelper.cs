using UnityEngine;
using System.IO;
using System.Text;
using System.Xml;
using System.Text.RegularExpressions;

public class XMLHelper {
	
	#region Static methods
	
	// We use regular expressions to scan within the node. There are no doubt faster
	// ways to do this, but since it is only used at initialization time, we can
	// choose syntactic brevity and readability over performance.
	private static Regex reInnerHTML = new Regex(@"^\s*<([^>]+)>(?<innerHTML>.*)</([^>]+)>\s*$", RegexOptions.Singleline | RegexOptions.IgnoreCase | RegexOptions.Compiled);	
	
	public static System.IO.Stream GetStream(Script s)
	{
		if(s)
		{
			// Here is a Stream-wrapper for the string that UnityEngine.Script gets passed in
			MemoryStream xmlStream = new MemoryStream();
			StreamWriter writer = new StreamWriter(xmlStream);
			writer.Write(s.text);
			writer.Flush();
			xmlStream.Seek(0, SeekOrigin.Begin);
			return xmlStream;
		}
		else
		{
			Debug.LogError("NULL script pass to XMLHelper.GetStream");
			return null;
		}
	}
	
	/**
	 * Method... performs a XmlReader.ReadInnerXml with tag handling.
	 */
	public static string XmlNodeToInnerHTML(XmlTextReader reader)
	{
		// WriteNode moves the reader past the current node. The greedy pattern strips only the
		// outermost tags, so "<p>Hi <b>x</b></p>" gives "Hi <b>x</b>". A self-closed element does
		// not match and yields "".
		Match m = reInnerHTML.Match(XmlNodeToString(reader));
		if(m.Success)
			return m.Groups["innerHTML"].Value;
		else
		{
			Debug.LogError("Internal error: Could not extract inner contents of node");
			return "";
		}
	}
	
	/**
	 * Helper to convert XML into strings. Note, that the returned string is not
	 * guaranteed to be exactly the same as the input string, or even results in
	 * valid XML.
	 */
	private static string XmlNodeToString(XmlTextReader reader)
	{		
		// Make streamer to store nodecontents (from current position)
		MemoryStream ms = new MemoryStream();
		XmlTextWriter writer = new XmlTextWriter(ms, new UTF8Encoding());
   		writer.WriteNode(reader, true);
   		// The writer buffers, so it must flush before the stream is rewound and read.
   		writer.Flush();
   		
		// Back to start and return content as a string
		ms.Seek(0, SeekOrigin.Begin);
		StreamReader sr = new StreamReader(ms); 
		return sr.ReadToEnd();
	}
	
	#endregion	
}
