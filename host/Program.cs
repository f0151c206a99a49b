// The start: `dotnet run --project host -- [Scene]` starts the game at the scene (default MainMenu) and reads typed
// commands from stdin, one a line, printing the screen after each; end of input, `quit` or the game's Application.Quit ends.
using System;

public static class Program {
    public static int Main(string[] args) {
        string scene = 0 < args.Length ? args[0] : "MainMenu";
        var session = new HostSession();
        Console.WriteLine(session.Start(scene));
        string line;
        while (null != (line = Console.ReadLine())) {
            string cmd = line.Trim();
            if ("quit" == cmd || "exit" == cmd) {
                break;
            }
            Console.WriteLine();
            Console.WriteLine("> " + cmd);
            Console.WriteLine(session.Execute(cmd));
            if (0 < UnityEngine.Application.QuitCount) {
                break;
            }
        }
        return 0;
    }
}
