/*
 * Starts the minimap. Awake binds every config entry first, then hooks the optional Risk of
 * Options settings menu if that plugin is loaded, and finally creates a scene-surviving GameObject
 * carrying the MinimapController that does all per-frame work.
 */
using BepInEx;
using BepInEx.Bootstrap;
using UnityEngine;

namespace Cartographer
{
    [BepInPlugin(PluginGUID, PluginName, PluginVersion)]
    [BepInDependency(RiskOfOptionsCompat.GUID, BepInDependency.DependencyFlags.SoftDependency)]
    public sealed class CartographerPlugin : BaseUnityPlugin
    {
        public const string PluginName = "Cartographer Minimap";
        public const string PluginGUID = "com.cartographer.minimap";
        public const string PluginVersion = "1.0.0";

        internal static BepInEx.Logging.ManualLogSource Log;

        private GameObject runner;

        private void Awake()
        {
            Log = Logger;
            MinimapConfig.Init(Config);

            // The dependency is soft, so Init is only reached when Risk of Options is actually
            // loaded.
            if (Chainloader.PluginInfos.ContainsKey(RiskOfOptionsCompat.GUID))
            {
                RiskOfOptionsCompat.Init();
            }

            runner = new GameObject("Cartographer");
            // The object survives scene loads, so one controller spans every stage and run.
            DontDestroyOnLoad(runner);
            runner.AddComponent<MinimapController>();
        }

        private void OnDestroy()
        {
            if (runner)
            {
                Destroy(runner);
            }
        }
    }
}
