/*
 * Keeps one logger for static use; start must run before info, or info has no logger to write to.
 */
using BepInEx.Logging;

namespace Dropitem
{
    class log
    {
        private static ManualLogSource logger;
        public static void start(ManualLogSource source)
        {
            logger = source;
        }
        public static void info(object data)
        {
            logger.LogInfo(data);
        }
    }
}
