/*
 * Parses --data (default "save", made absolute), --seed (default 1), --ping (default 0) and
 * --offline into a Session and the Photon round-trip time. It then echoes each input line after ">
 * " and prints Session.Execute's reply until the session ends or input runs out.
 */
using System;
using System.IO;

// Starts the game at "intro" and runs the commands read from standard input (DESIGN.md §6).
static class Program
{
	static void Main(string[] args)
	{
		string data = "save";
		int seed = 1, ping = 0;
		bool offline = false;
		for (int i = 0; i < args.Length; i++)
		{
			if (args[i] == "--data") data = args[++i];
			else if (args[i] == "--seed") seed = int.Parse(args[++i]);
			else if (args[i] == "--offline") offline = true;
			else if (args[i] == "--ping") ping = int.Parse(args[++i]);
		}
		var session = new Session(Path.GetFullPath(data), seed) { Offline = offline };
		PhotonNetwork.RoundTripTime = ping;
		string line;
		while (!session.Ended && (line = Console.ReadLine()) != null)
		{
			Console.WriteLine("> " + line);
			Console.Write(session.Execute(line));
		}
	}
}
