/*
 * Static logging helpers. The time property gives the current clock in 12-hour form plus a
 * separator, such as 03:07:09: , and GetIndentation builds a tab prefix.
 */
using System;

public static class Log {

	// Default file name
	
	const string defaultFile = "GConflict";
	static bool startOfLine = true;
	
	public static string time {
		get { return System.DateTime.Now.ToString("hh:mm:ss") + ": "; }
	}
	
	public static void Init() {
	}
	
	public static void Init(string file) {
	}
	
	public static void Write(string s) {
	}
	
	public static void Write(string s, string file) {
	}
	
	public static void WriteLine(string s) {
	}
	
	public static void WriteLine(string s, int indentation) {
	}
	
	public static void WriteLine(string s, string file) {
	}
	
	public static void WriteLine(string s, int indentation, string file) {
	}
	
	static string GetIndentation(int i) {
		string p = "";
		// Adds one tab per level, so 2 gives two tabs, and zero or negative gives an empty string.
		for (; i > 0; --i)
			p += "\t";
		return p;
	}
	
	public static void Space() {
	}
	
	public static void Space(string file) {
	}
}
