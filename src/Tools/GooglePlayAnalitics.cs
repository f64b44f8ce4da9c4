using Assets.Game.Enums;
using UnityEngine;

namespace Assets.Game.Tools
{
    /// <summary>
    /// Reports shown frames and lost levels to the analytics service.
    /// </summary>
    public static class GooglePlayAnalitics
    {
        public static void ShowFrame(FrameTypes frame)
        {
            Send("frame " + frame);
        }

        /// <summary>
        /// Reports the level number the player sees, one above the index.
        /// </summary>
        public static void LogGameLose(int level)
        {
            Send("lose level " + (level + 1));
        }

        private static void Send(string name)
        {
            Analytics.LogEvent(name);
            Debug.Log("analytics " + name);
        }
    }
}
