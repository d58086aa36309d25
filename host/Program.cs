// The start: dotnet run --project host [--prefs PATH] [SCRIPT]
// Reads commands from standard input (or the script file) and prints the game's log.
using System;
using System.IO;
using UnityEngine;

static class Program
{
    static int Main(string[] args)
    {
        string prefs = "prefs.json";
        TextReader input = Console.In;
        for (int i = 0; i < args.Length; i++)
        {
            if (args[i] == "--prefs") prefs = args[++i];
            else input = new StreamReader(args[i]);
        }

        GameHost host = new GameHost(Path.GetFullPath(prefs));
        string line;
        while ((line = input.ReadLine()) != null)
        {
            Console.WriteLine("> " + line);
            try
            {
                string output = host.Execute(line);
                if (output != null) Console.WriteLine(output);
            }
            catch (Exception e)
            {
                // A command the game cannot take yet (e.g. a drag before the board exists).
                Console.WriteLine("error: " + e.Message);
            }
            if (line.Trim() == "quit") return 0;
        }
        host.Execute("quit");
        return 0;
    }
}
