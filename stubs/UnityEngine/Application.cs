// Stand-in for the engine's Application (UnityEngine): level loading and quitting, served by the host's level list.
namespace UnityEngine
{
    /// <summary>
    /// isEditor is fixed at false and isPlaying at true here, where the engine reports how it is
    /// actually running.
    /// </summary>
    public static class Application
    {
        public static bool isEditor { get { return false; } }
        public static bool isPlaying { get { return true; } }
        public static int loadedLevel { get { return EngineHost.loadedLevel; } }
        public static string loadedLevelName { get { return EngineHost.loadedLevel < 0 ? "" : EngineHost.levels[EngineHost.loadedLevel].Key; } }

        public static void LoadLevel(int index) { EngineHost.RequestLoad(index, false); }
        public static AsyncOperation LoadLevelAsync(int index) { return EngineHost.RequestLoad(index, true); }
        public static AsyncOperation LoadLevelAsync(string name) { return EngineHost.RequestLoad(EngineHost.LevelIndex(name), true); }

        public static void Quit() { EngineHost.RequestQuit(); }
    }
}
