/*
 * Registers the minimap's config entries with the Risk of Options settings menu, picking the
 * option type from each entry's value type. Options are added in groups: general toggles and keys,
 * map layout, icons, the expanded view, terrain, and then the settings of each category.
 */
using System.Runtime.CompilerServices;
using BepInEx;
using BepInEx.Configuration;
using RiskOfOptions;
using RiskOfOptions.Options;

namespace Cartographer
{
    /// <summary>
    /// Soft dependency on Risk of Options: this is only meant to be entered when the mod
    /// is actually installed. Init is kept from being inlined so its references to the
    /// options library are only resolved when it runs.
    /// </summary>
    internal static class RiskOfOptionsCompat
    {
        /// <summary>
        /// Plugin GUID of the Risk of Options library.
        /// </summary>
        public const string GUID = "com.rune580.riskofoptions";

        [MethodImpl(MethodImplOptions.NoInlining | MethodImplOptions.NoOptimization)]
        public static void Init()
        {
            // Description shown for this mod in the settings menu.
            ModSettingsManager.SetModDescription("Cartographer Minimap: a minimap showing chests, shrines, the teleporter, items, enemies and more.");

            Check(MinimapConfig.Enabled);

            Key(MinimapConfig.ToggleKey);
            Key(MinimapConfig.ExpandKey);
            Key(MinimapConfig.ZoomInKey);
            Key(MinimapConfig.ZoomOutKey);

            Check(MinimapConfig.HideUsed);

            Choice(MinimapConfig.Anchor);
            Slider(MinimapConfig.OffsetX, "{0:0}");
            Slider(MinimapConfig.OffsetY, "{0:0}");
            Slider(MinimapConfig.Size, "{0:0}");
            Choice(MinimapConfig.Shape);
            Color(MinimapConfig.BackgroundColor);
            Color(MinimapConfig.BorderColor);
            Slider(MinimapConfig.BorderWidth, "{0:0}");
            Slider(MinimapConfig.Zoom, "{0:0}m");
            Check(MinimapConfig.RotateWithCamera);
            Check(MinimapConfig.ShowNorth);

            Choice(MinimapConfig.IconStyle);
            Slider(MinimapConfig.GameIconSizeBonus, "+{0:0}");
            Slider(MinimapConfig.IconScale, "{0:0.00}x");
            Slider(MinimapConfig.HeightThreshold, "{0:0}m");
            Check(MinimapConfig.ItemsUseRarityColor);
            Color(MinimapConfig.PlayerArrowColor);
            Slider(MinimapConfig.PlayerArrowSize, "{0:0}");

            Slider(MinimapConfig.ExpandedSize, "{0:0}");
            Slider(MinimapConfig.ExpandedZoom, "{0:0}m");

            Check(MinimapConfig.ShowTerrain);
            IntSlider(MinimapConfig.TerrainResolution);
            IntSlider(MinimapConfig.TerrainFps);
            Slider(MinimapConfig.TerrainCeiling, "{0:0}m");
            Slider(MinimapConfig.TerrainDepth, "{0:0}m");
            Color(MinimapConfig.TerrainTint);

            // Adds the same five options for each category, in the order of
            // MinimapConfig.Categories.
            foreach (var cfg in MinimapConfig.Categories)
            {
                Check(cfg.Enabled);
                Color(cfg.Color);
                Choice(cfg.Shape);
                Slider(cfg.Size, "{0:0}");
                Check(cfg.ClampToEdge);
            }
        }

        private static void Check(ConfigEntry<bool> entry) => ModSettingsManager.AddOption(new CheckBoxOption(entry));
        private static void Key(ConfigEntry<BepInEx.Configuration.KeyboardShortcut> entry) => ModSettingsManager.AddOption(new KeyBindOption(entry));
        private static void Color(ConfigEntry<UnityEngine.Color> entry) => ModSettingsManager.AddOption(new ColorOption(entry));
        /// <summary>
        /// Takes the untyped base entry, which is how the enum-valued settings such as Anchor,
        /// Shape and IconStyle are passed in.
        /// </summary>
        private static void Choice(ConfigEntryBase entry) => ModSettingsManager.AddOption(new ChoiceOption(entry));

        /// <summary>
        /// Slider bounds come from the entry's AcceptableValueRange when it declares one; otherwise
        /// they default to 0 to 100. An entry declared with a range of 50 to 400 gets exactly that
        /// slider range.
        /// </summary>
        private static void Slider(ConfigEntry<float> entry, string format)
        {
            var range = entry.Description.AcceptableValues as AcceptableValueRange<float>;
            ModSettingsManager.AddOption(new SliderOption(entry, new RiskOfOptions.OptionConfigs.SliderConfig
            {
                min = range != null ? range.MinValue : 0f,
                max = range != null ? range.MaxValue : 100f,
                FormatString = format,
            }));
        }

        /// <summary>
        /// Works like Slider for integer entries, using the same 0 to 100 default, but sets no
        /// format string.
        /// </summary>
        private static void IntSlider(ConfigEntry<int> entry)
        {
            var range = entry.Description.AcceptableValues as AcceptableValueRange<int>;
            ModSettingsManager.AddOption(new IntSliderOption(entry, new RiskOfOptions.OptionConfigs.IntSliderConfig
            {
                min = range != null ? range.MinValue : 0,
                max = range != null ? range.MaxValue : 100,
            }));
        }
    }
}
