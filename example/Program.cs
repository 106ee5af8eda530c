// The start: builds the scene, runs its frames and reads typed commands until end of input or exit.
// PlayerPrefs are kept in the file named as the first argument (player.prefs by default).
using System;
using System.Diagnostics;

public static class Program
{
    public static void Main(string[] args)
    {
        Host host = new Host(args.Length > 0 ? args[0] : "player.prefs");
        Console.WriteLine(Host.help);
        Stopwatch clock = Stopwatch.StartNew();
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            // Typed at a terminal, the game runs on while the player thinks.
            if (!Console.IsInputRedirected)
            {
                host.Do("wait " + Math.Min(clock.Elapsed.TotalSeconds, 60).ToString(System.Globalization.CultureInfo.InvariantCulture));
            }
            string output = host.Do(line);
            clock.Restart();
            if (output == null)
            {
                return;
            }
            if (output.Length > 0)
            {
                Console.WriteLine(output);
            }
        }
        host.Do("exit");
    }
}
