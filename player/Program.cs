using System;
using UnityEngine.StandIn;

/// <summary>
/// The program's start: scene Hub, then one command a line from standard input until its end or
/// "quit": click NAME [X Y], key K, drag DX DY, wait SECONDS, focus on|off, show, quit.
/// </summary>
public static class Program
{
    public static int Main()
    {
        Host.Start();
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            if (!Host.Execute(line)) break;
        }
        Engine.Broadcast("OnApplicationQuit");
        return 0;
    }
}
