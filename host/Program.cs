using System;
using System.IO;

// Starts the game at "intro" and runs the commands read from standard input (DESIGN.md §6).
static class Program
{
	static void Main(string[] args)
	{
		string data = "save";
		int seed = 1;
		for (int i = 0; i + 1 < args.Length; i += 2)
		{
			if (args[i] == "--data") data = args[i + 1];
			else if (args[i] == "--seed") seed = int.Parse(args[i + 1]);
		}
		var session = new Session(Path.GetFullPath(data), seed);
		string line;
		while (!session.Ended && (line = Console.ReadLine()) != null)
		{
			Console.WriteLine("> " + line);
			Console.Write(session.Execute(line));
		}
	}
}
