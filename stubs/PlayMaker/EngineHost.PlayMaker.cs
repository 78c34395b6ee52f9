// Stand-in reset hook for PlayMaker's global state: clears the globals and the event list between tests.
namespace UnityEngine
{
    static partial class EngineHost
    {
        static partial void ResetPlayMaker()
        {
            PlayMakerGlobals.Reset();
            HutongGames.PlayMaker.FsmEvent.Clear();
        }
    }
}
