/*
 * Parses the command-line switches, can start the local level server and point the game at it,
 * boots the game through GameHost, then feeds it standard input one line at a time. The loop ends
 * when input runs out, a quit command arrives or the game itself asks to quit, and then the game
 * and the server are stopped.
 */
using System;
using System.Globalization;

namespace Host
{
    /// <summary>
    /// dotnet run --project host [--scene NAME] [--data DIR] [--seed N] [--debug-start] [--cheats] [--serve-levels]; then one command a line on
    /// standard input (see README.md). Stops when input ends or on quit.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            string scene = null, data = null;
            int? seed = null;
            bool serve = false;
            for (int i = 0; i < args.Length; i++)
            {
                switch (args[i])
                {
                    case "--scene": scene = args[++i]; break;
                    case "--data": data = args[++i]; break;
                    case "--seed": seed = int.Parse(args[++i], CultureInfo.InvariantCulture); break;
                    case "--debug-start": Scenes.DebugStart = true; break;
                    case "--cheats": Scenes.AllowCheating = true; break;
                    case "--serve-levels": serve = true; break;
                    // Any other switch ends the run with exit code 2 before the server or the game
                    // is started.
                    default:
                        Console.Error.WriteLine("unknown argument: " + args[i]);
                        return 2;
                }
            }

            LevelServer server = null;
            if (serve)
            {
                server = new LevelServer(UnityEngine.Resources.Root + "/Levels");
                // The game's level URL is set before GameHost.Start loads the first scene.
                MainController.levelURL = server.Url;
                Console.WriteLine("[levels] served at " + server.Url);
            }
            GameHost.Start(scene, data, seed);
            string line;
            // QuitRequested is checked before each read, so a quit from inside the game ends the
            // loop without waiting for another line.
            while (!UnityEngine.Engine.QuitRequested && (line = Console.ReadLine()) != null)
            {
                // Blank lines are skipped without an echo because Execute needs at least one word
                // to take as its command.
                if (line.Trim().Length == 0) continue;
                Console.WriteLine("> " + line.Trim());
                if (!GameHost.Execute(line)) break;
            }
            GameHost.Stop();
            server?.Dispose();
            return 0;
        }
    }
}
