// Stand-in for Unity (Application): Quit only raises StandIn.quitRequested; OpenURL prints the URL; paths come from StandIn.
using System;

namespace UnityEngine
{
    public static class Application
    {
        public static string persistentDataPath => StandIn.persistentDataPath;

        public static string dataPath => StandIn.dataPath;

        public static void Quit()
        {
            StandIn.quitRequested = true;
        }

        public static void OpenURL(string url)
        {
            Console.WriteLine("Opening URL: " + url);
        }
    }

    public static class Cursor
    {
        public static bool visible { get; set; } = true;

        public static CursorLockMode lockState { get; set; }
    }

    public enum CursorLockMode
    {
        None,
        Confined
    }
}
