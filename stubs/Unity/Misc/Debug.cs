// Stand-in for Unity (Debug): log lines go to the console, "[log] "/"[warn] " on stdout and "[error] " on stderr.
using System;

namespace UnityEngine
{
    public static class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine("[log] " + message);
        }

        public static void LogWarning(object message)
        {
            Console.WriteLine("[warn] " + message);
        }

        public static void LogError(object message)
        {
            Console.Error.WriteLine("[error] " + message);
        }
    }
}
