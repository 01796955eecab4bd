/*
 * Binds every user setting to the BepInEx config file in one Init call and exposes the entries as
 * static fields that other classes read through .Value. Init must run before anything reads them;
 * until then the fields are null and Categories holds only nulls. Per-category icon settings are
 * built in a loop over the Category enum from CategoryDefaults, one config section per category.
 * They are stored in an array indexed by the enum's integer value.
 */
using System;
using BepInEx.Configuration;
using UnityEngine;

namespace Cartographer
{
    /// <summary>
    /// Every setting, plus per-category icon appearance. Sizes and offsets are in HUD pixels
    /// at the authored 1080p resolution.
    /// </summary>
    internal static class MinimapConfig
    {
        /// <summary>
        /// MinimapController flips this at runtime with the toggle key, so it is not only read from
        /// the file.
        /// </summary>
        public static ConfigEntry<bool> Enabled;
        public static ConfigEntry<KeyboardShortcut> ToggleKey;
        public static ConfigEntry<KeyboardShortcut> ExpandKey;
        public static ConfigEntry<KeyboardShortcut> ZoomInKey;
        public static ConfigEntry<KeyboardShortcut> ZoomOutKey;
        public static ConfigEntry<bool> HideUsed;

        public static ConfigEntry<MapAnchor> Anchor;
        public static ConfigEntry<float> OffsetX;
        public static ConfigEntry<float> OffsetY;
        /// <summary>
        /// This is the diameter for a circle map or the side length for a square one; BepInEx keeps
        /// it within 100..800.
        /// </summary>
        public static ConfigEntry<float> Size;
        public static ConfigEntry<MapShape> Shape;
        public static ConfigEntry<Color> BackgroundColor;
        public static ConfigEntry<Color> BorderColor;
        public static ConfigEntry<float> BorderWidth;

        /// <summary>
        /// The controller's zoom keys rewrite this value in steps of ×1.25 while the small map is
        /// active, clamped to MinZoom..MaxZoom.
        /// </summary>
        public static ConfigEntry<float> Zoom;
        public static ConfigEntry<bool> RotateWithCamera;
        public static ConfigEntry<bool> ShowNorth;
        public static ConfigEntry<IconStyle> IconStyle;
        public static ConfigEntry<float> GameIconSizeBonus;
        public static ConfigEntry<float> IconScale;
        public static ConfigEntry<float> HeightThreshold;
        public static ConfigEntry<bool> ItemsUseRarityColor;
        public static ConfigEntry<Color> PlayerArrowColor;
        public static ConfigEntry<float> PlayerArrowSize;

        /// <summary>
        /// Expanded mode has its own size and zoom, so zooming in one mode leaves the other mode's
        /// setting untouched.
        /// </summary>
        public static ConfigEntry<float> ExpandedSize;
        public static ConfigEntry<float> ExpandedZoom;

        public static ConfigEntry<bool> ShowTerrain;
        /// <summary>
        /// The controller doubles this value while expanded, so the default 256 becomes 512 and the
        /// maximum 1024 becomes 2048.
        /// </summary>
        public static ConfigEntry<int> TerrainResolution;
        public static ConfigEntry<int> TerrainFps;
        public static ConfigEntry<float> TerrainCeiling;
        public static ConfigEntry<float> TerrainDepth;
        public static ConfigEntry<Color> TerrainTint;

        /// <summary>
        /// The array is sized from the enum's value count. Init fills each slot and Get indexes by
        /// integer value, so Category values must run from zero without gaps.
        /// </summary>
        public static readonly CategoryConfig[] Categories = new CategoryConfig[Enum.GetValues(typeof(Category)).Length];

        /// <summary>
        /// Both zoom entries use these bounds as their acceptable range, and so does the
        /// controller's keyboard zoom clamp, so key zooming stays inside what the config allows.
        /// </summary>
        public const float MinZoom = 15f;
        public const float MaxZoom = 600f;

        public static void Init(ConfigFile cfg)
        {
            // BepInEx matches saved values by section and key, so renaming either one makes an
            // existing config file start that entry over from its default.
            Enabled = cfg.Bind("1. General", "Enabled", true, "Show the minimap.");
            ToggleKey = cfg.Bind("1. General", "Toggle Key", new KeyboardShortcut(KeyCode.N), "Show / hide the minimap.");
            ExpandKey = cfg.Bind("1. General", "Expand Key", new KeyboardShortcut(KeyCode.M), "Toggle the large centered map.");
            ZoomInKey = cfg.Bind("1. General", "Zoom In Key", new KeyboardShortcut(KeyCode.Equals), "Zoom in (applies to whichever map mode is active).");
            ZoomOutKey = cfg.Bind("1. General", "Zoom Out Key", new KeyboardShortcut(KeyCode.Minus), "Zoom out (applies to whichever map mode is active).");
            HideUsed = cfg.Bind("1. General", "Hide Used Interactables", true, "Hide opened chests, used shrines, etc. If false they are shown faded instead.");

            Anchor = cfg.Bind("2. Layout", "Anchor", MapAnchor.TopLeft, "Screen corner the minimap is attached to.");
            // AcceptableValueRange makes BepInEx clamp out-of-range values, including hand-edited
            // ones, to these bounds.
            OffsetX = cfg.Bind("2. Layout", "Offset X", 20f, new ConfigDescription("Horizontal distance from the corner (HUD pixels at 1080p).", new AcceptableValueRange<float>(0f, 1500f)));
            OffsetY = cfg.Bind("2. Layout", "Offset Y", 20f, new ConfigDescription("Vertical distance from the corner (HUD pixels at 1080p).", new AcceptableValueRange<float>(0f, 900f)));
            Size = cfg.Bind("2. Layout", "Size", 260f, new ConfigDescription("Minimap diameter / width in HUD pixels.", new AcceptableValueRange<float>(100f, 800f)));
            Shape = cfg.Bind("2. Layout", "Shape", MapShape.Circle, "Circle or square minimap.");
            // An alpha of 0.75 leaves the game partly visible behind the map.
            BackgroundColor = cfg.Bind("2. Layout", "Background Color", new Color(0.05f, 0.06f, 0.08f, 0.75f), "Color behind the map.");
            BorderColor = cfg.Bind("2. Layout", "Border Color", new Color(0.8f, 0.8f, 0.8f, 0.9f), "Border color.");
            BorderWidth = cfg.Bind("2. Layout", "Border Width", 3f, new ConfigDescription("Border thickness in HUD pixels.", new AcceptableValueRange<float>(0f, 20f)));

            Zoom = cfg.Bind("3. Map", "Zoom", 70f, new ConfigDescription("Meters from the center of the minimap to its edge.", new AcceptableValueRange<float>(MinZoom, MaxZoom)));
            RotateWithCamera = cfg.Bind("3. Map", "Rotate With Camera", true, "Rotate the map so the camera's forward direction is always up. If false, north is always up.");
            ShowNorth = cfg.Bind("3. Map", "Show North Marker", true, "Show an 'N' on the edge of the map pointing north.");
            // Cartographer.IconStyle names the enum type, because inside this class the bare name
            // IconStyle refers to the field being assigned.
            IconStyle = cfg.Bind("3. Map", "Icon Style", Cartographer.IconStyle.Game, "Game: use the game's own icons (chest, printer, shrine, teleporter...). Shapes: use the per-category Shape setting. Enemies, allies and players are always shapes.");
            GameIconSizeBonus = cfg.Bind("3. Map", "Game Icon Size Bonus", 8f, new ConfigDescription("Extra pixels added to icon sizes when Icon Style is Game, since detailed icons need more room than plain shapes.", new AcceptableValueRange<float>(0f, 32f)));
            IconScale = cfg.Bind("3. Map", "Icon Scale", 1f, new ConfigDescription("Global multiplier for every icon size.", new AcceptableValueRange<float>(0.25f, 4f)));
            HeightThreshold = cfg.Bind("3. Map", "Height Arrow Threshold", 12f, new ConfigDescription("Show a small up/down arrow on icons that are more than this many meters above or below you. 0 disables.", new AcceptableValueRange<float>(0f, 200f)));
            ItemsUseRarityColor = cfg.Bind("3. Map", "Items Use Rarity Color", true, "Color dropped items by their tier (white/green/red/lunar/void...) instead of the Item category color.");
            PlayerArrowColor = cfg.Bind("3. Map", "Player Arrow Color", new Color(1f, 0.9f, 0.2f), "Color of the arrow representing you.");
            PlayerArrowSize = cfg.Bind("3. Map", "Player Arrow Size", 16f, new ConfigDescription("Size of the arrow representing you.", new AcceptableValueRange<float>(4f, 64f)));

            ExpandedSize = cfg.Bind("4. Expanded Map", "Size", 720f, new ConfigDescription("Size of the expanded map in HUD pixels.", new AcceptableValueRange<float>(200f, 1080f)));
            ExpandedZoom = cfg.Bind("4. Expanded Map", "Zoom", 220f, new ConfigDescription("Meters from the center of the expanded map to its edge.", new AcceptableValueRange<float>(MinZoom, MaxZoom)));

            ShowTerrain = cfg.Bind("5. Terrain", "Show Terrain", true, "Render a top-down view of the level under the icons. Costs some performance; disable for icons only.");
            TerrainResolution = cfg.Bind("5. Terrain", "Resolution", 256, new ConfigDescription("Render texture size of the terrain view (doubled for the expanded map).", new AcceptableValueRange<int>(64, 1024)));
            TerrainFps = cfg.Bind("5. Terrain", "Refresh Rate", 30, new ConfigDescription("How many times per second the terrain view is redrawn.", new AcceptableValueRange<int>(1, 144)));
            TerrainCeiling = cfg.Bind("5. Terrain", "Ceiling Height", 25f, new ConfigDescription("Geometry more than this many meters above you is cut away, so roofs, caves and canopies don't hide the map.", new AcceptableValueRange<float>(2f, 500f)));
            // Together with Ceiling Height, this sets the vertical slice described for the terrain
            // view: by default from 250 m below to 25 m above the player, 275 m in all.
            TerrainDepth = cfg.Bind("5. Terrain", "Depth", 250f, new ConfigDescription("How far below you geometry is still drawn.", new AcceptableValueRange<float>(10f, 1000f)));
            TerrainTint = cfg.Bind("5. Terrain", "Tint", new Color(1f, 1f, 1f, 0.9f), "Multiplied with the terrain image. Lower alpha to make it more transparent.");

            // The section name uses the enum member's name, e.g. "Icon: Teleporter", so renaming a
            // Category member moves its settings to a fresh section with default values.
            foreach (Category category in Enum.GetValues(typeof(Category)))
            {
                CategoryDefaults d = CategoryDefaults.For(category);
                string section = "Icon: " + category;

                // Each category gets the same five key names inside its own section, so the keys
                // repeat safely across sections.
                Categories[(int)category] = new CategoryConfig
                {
                    Enabled = cfg.Bind(section, "Enabled", d.Enabled, "Show on the minimap: " + d.Description),
                    Color = cfg.Bind(section, "Color", d.Color, "Icon color."),
                    Shape = cfg.Bind(section, "Shape", d.Shape, "Icon shape when Icon Style is Shapes (or if this category has no game icon)."),
                    Size = cfg.Bind(section, "Size", d.Size, new ConfigDescription("Icon size in HUD pixels.", new AcceptableValueRange<float>(2f, 64f))),
                    ClampToEdge = cfg.Bind(section, "Clamp To Edge", d.ClampToEdge, "Keep the icon pinned to the edge of the map when it is out of range instead of hiding it."),
                };
            }
        }

        /// <summary>
        /// There is no bounds check: a value outside the array throws, and a call made before Init
        /// returns null.
        /// </summary>
        public static CategoryConfig Get(Category category)
        {
            return Categories[(int)category];
        }
    }
}
