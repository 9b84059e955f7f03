/*
 * Holds one quote's text and author, a news value, two alignment scores, an optional flag name and
 * a selection slot, where -1 means the quote is not placed in any slot.
 */
using UnityEngine;

[System.Serializable]
public class Quote
{
	public string quote = "";
	public string author = "";
	
	public int israeliAlignment = 0;
	public int palestinianAlignment = 0;
	public int newsValue = 0;
	
	public string flag = "";
	
	public Quote(string quote, int newsValue, int israeliAlignment, int palestinianAlignment, string author)
	:this(quote,newsValue, israeliAlignment, palestinianAlignment, "", author)
	{
		
	}
	
	public int selectedPos = -1;
	public Quote(string quote, int newsValue, int israeliAlignment, int palestinianAlignment, string flag, string author)
	{
		this.quote = quote;
		this.author = author;
		this.newsValue = newsValue;
		this.israeliAlignment = israeliAlignment;
		this.palestinianAlignment = palestinianAlignment;
		this.flag = flag;
		
		// These clamped assignments overwrite the raw ones above, so an alignment of 5 is stored
		// as 2 and -1 as 0; newsValue is stored unclamped.
		this.israeliAlignment = Mathf.Clamp(israeliAlignment, 0, 2);
		this.palestinianAlignment = Mathf.Clamp(palestinianAlignment, 0, 2);
	}
	
	public override string ToString ()
	{
		return ("Quote: " + quote + " israeliAlignment: " + israeliAlignment + " palestinianAlignment: " + palestinianAlignment + " news value: " + newsValue);
	}
	
	/// <summary>
	/// Text, author and flag are ignored, so the empty placeholder returned by
	/// QuoteManager.GetSelectedQuote gives false.
	/// </summary>
	public bool HasValue()
	{
		if(israeliAlignment != 0 || palestinianAlignment != 0 || newsValue != 0)
		{
			return true;
		}
		
		return false;
	}
}
