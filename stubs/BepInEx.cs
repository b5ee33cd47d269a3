// Stand-in for BepInEx, the mod loader: the plugin attribute, the plugin base class and its logger.
using System;
using System.Reflection;
using UnityEngine;

namespace BepInEx
{
    public class BepInPlugin : Attribute
    {
        public string Name;
        /// <summary>
        /// GUID and Version are dropped here; BepInEx keeps both.
        /// </summary>
        public BepInPlugin(string GUID, string Name, string Version)
        {
            this.Name = Name;
        }
    }
    public class BaseUnityPlugin : MonoBehaviour
    {
        protected Logging.ManualLogSource Logger;
        public BaseUnityPlugin()
        {
            Logger = new Logging.ManualLogSource(GetType().GetCustomAttribute<BepInPlugin>().Name);
        }
    }
}

namespace BepInEx.Logging
{
    public class ManualLogSource
    {
        private string sourceName;
        public ManualLogSource(string sourceName)
        {
            this.sourceName = sourceName;
        }
        public void LogInfo(object data) => Console.WriteLine($"[Info   :{sourceName}] {data}");
    }
}

namespace BepInEx.Configuration
{
    // Dropitem imports this namespace and uses nothing of it.
    public class ConfigFile
    {
    }
}
