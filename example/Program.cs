// The start: plays the engine player's part. Commands come from standard input, one a line (see GameHost);
// the optional argument is the data folder (else NINJA_DATA_PATH, else ./PlayerData).
using System;

public static class Program
{
    public static int Main(string[] args)
    {
        var host = new GameHost(Console.Out);
        host.Boot(args.Length > 0 ? args[0] : null);
        string line;
        // Once the game has quit (Application.Quit wrote the save), no more commands run.
        while (!UnityEngine.EngineHost.QuitCalled && (line = Console.ReadLine()) != null)
            host.Run(line);
        if (!UnityEngine.EngineHost.QuitCalled)
            host.Quit();
        return 0;
    }
}
