using System;

/// The start: plays the game in the console. It registers the scenes, loads the first level and
/// reads commands (see README).
public static class Program
{
	public static void Main(string[] args)
	{
		Console.WriteLine("Nothing to play yet.");
	}
}
