// Stand-in for the Unity engine's UnityEngine.Application: only the member the wrapper reads. In a
// game, Unity itself provides this assembly.
using System;
using System.IO;

namespace UnityEngine
{
    public static class Application
    {
        /// <summary>
        /// A per-user folder of this machine, as Unity gives one per game.
        /// </summary>
        public static string persistentDataPath
        {
            get { return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "UnityPersistentData"); }
        }
    }
}
