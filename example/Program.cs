// Entry point of the start: boots the game with the save folder (first argument, default "save") and runs the
// commands read from standard input, one a line, until quit, the end of input or the game quitting itself.
using System;
using UnityEngine;

static class Program
{
	static int Main(string[] args)
	{
		Player.Boot(args.Length > 0 ? args[0] : "save");
		string line;
		while ((line = Console.ReadLine()) != null)
		{
			Console.Write(Player.Execute(line));
			if (Player.Finished || Engine.QuitRequested) return 0;
		}
		Console.Write(Player.Execute("quit"));
		return 0;
	}
}
