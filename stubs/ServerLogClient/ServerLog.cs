// Stand-in for the client of the game's log server, which is not served by any registry: it writes
// each line to standard output instead of sending it.
using System;

namespace DraviBex.ServerLogClient
{
    public static class ServerLog
    {
        public static void LogInfo(string tag, string message)
        {
            Console.WriteLine("[" + tag + "] " + message);
        }
    }
}
