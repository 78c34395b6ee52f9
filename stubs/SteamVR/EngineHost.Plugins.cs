// Reset hook for the plug-in stand-ins (SteamVR, Oculus): clears their static state between tests.
namespace UnityEngine
{
    public static partial class EngineHost
    {
        static partial void ResetPlugins()
        {
            SteamVR_Controller.Reset();
            OVRManager.Reset();
        }
    }
}
