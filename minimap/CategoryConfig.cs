/*
 * Holds the five config entries that MinimapConfig.Init binds for one icon category, fetched
 * through MinimapConfig.Get.
 */
using BepInEx.Configuration;
using UnityEngine;

namespace Cartographer
{
    internal sealed class CategoryConfig
    {
        public ConfigEntry<bool> Enabled;
        public ConfigEntry<Color> Color;
        public ConfigEntry<IconShape> Shape;
        public ConfigEntry<float> Size;
        public ConfigEntry<bool> ClampToEdge;
    }
}
