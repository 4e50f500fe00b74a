// Stand-in for Unity: members needed by Settings jobs (the app sent to the background and back).
using System.Linq;

namespace UnityEngine
{
    public static partial class EngineDriver
    {
        /// <summary>The player leaves the app (true) or comes back to it (false): as Unity does, OnApplicationPause(paused)
        /// goes to every script that has woken up on an active object.</summary>
        public static void ApplicationPause(bool paused)
        {
            foreach (var b in Live().Where(b => b.awoken && b.gameObject.activeInHierarchy))
                Message(b, "OnApplicationPause", paused);
        }
    }
}
