/*
 * Maps minimap categories to the game's addressable icon assets and loads each one synchronously
 * on first request. The cache is keyed by asset path, so categories that share art, such as the
 * five chest kinds, load it only once. Preload walks every mapped category to warm the cache. Get
 * returns null for a category with no key, or for an asset that loads as neither a Sprite nor a
 * Texture2D.
 */
using System;
using System.Collections.Generic;
using RoR2;
using UnityEngine;
using UnityEngine.AddressableAssets;

namespace Cartographer
{
    /// <summary>
    /// The game's own icon art, keyed by minimap category. Loaded lazily by addressable key
    /// and cached; anything missing falls back to the custom shapes in IconSprites.
    /// </summary>
    internal static class GameIcons
    {
        private const string Inspect = "RoR2/Base/";
        private const string Misc = "RoR2/Base/Common/MiscIcons/";

        private static readonly Dictionary<Category, string> keys = new Dictionary<Category, string>
        {
            { Category.Teleporter, Misc + "texTeleporterIconOutlined.png" },
            { Category.Portal, Inspect + "RadioScannerIcon_2.png" },
            { Category.SmallChest, Inspect + "ChestIcon_1.png" },
            { Category.LargeChest, Inspect + "ChestIcon_1.png" },
            { Category.LegendaryChest, Inspect + "ChestIcon_1.png" },
            { Category.CategoryChest, Inspect + "ChestIcon_1.png" },
            { Category.EquipmentBarrel, Inspect + "ChestIcon_1.png" },
            { Category.LunarPod, Inspect + "PillarIcon.png" },
            { Category.VoidChest, Inspect + "VoidIcon_2.png" },
            { Category.Shop, Misc + "texInventoryIconOutlined.png" },
            { Category.Printer, Inspect + "PrinterIcon_1.png" },
            { Category.Scrapper, Inspect + "ScrapperIcon.png" },
            { Category.Cauldron, Misc + "texMysteryIcon.png" },
            { Category.Shrine, Inspect + "ShrineIcon.png" },
            { Category.NewtAltar, Inspect + "LunarIcon_1.png" },
            { Category.Drone, Misc + "texDroneIconOutlined.png" },
            { Category.Barrel, Misc + "texBarrelIcon.png" },
            { Category.Item, Misc + "texLootIconOutlined.png" },
            { Category.Other, Misc + "texMysteryIcon.png" },
            { Category.Boss, Misc + "texAttackIcon.png" },
        };

        /// <summary>
        /// A failed load is stored here as null, so later Get calls for that key return null at
        /// once without trying the load again.
        /// </summary>
        private static readonly Dictionary<string, Sprite> cache = new Dictionary<string, Sprite>();

        /// <summary>
        /// Loads every category icon up front, so nothing has to load during the first map frame.
        /// </summary>
        public static void Preload()
        {
            // Only mapped categories are visited, and the returned sprites are discarded; the
            // cache fill is the point.
            foreach (Category category in keys.Keys)
            {
                Get(category);
            }
        }

        public static Sprite Get(Category category)
        {
            if (!keys.TryGetValue(category, out string key))
            {
                // A category with no key has no game art and gets null.
                return null;
            }

            if (cache.TryGetValue(key, out Sprite sprite))
            {
                return sprite;
            }

            // WaitForCompletion blocks until the asset is ready, so an uncached Get stalls the
            // frame it runs in.
            sprite = Load(key);
            cache[key] = sprite;
            return sprite;
        }

        // Some keys are Sprites, some are Texture2Ds. Accept either.
        private static Sprite Load(string key)
        {
            try
            {
                Sprite sprite = Addressables.LoadAssetAsync<Sprite>(key).WaitForCompletion();
                // A failed Sprite lookup may either throw or yield null; both cases go on to try
                // the Texture2D load.
                if (sprite)
                {
                    return sprite;
                }
            }
            catch (Exception)
            {
                // fall through to Texture2D
            }

            try
            {
                Texture2D texture = Addressables.LoadAssetAsync<Texture2D>(key).WaitForCompletion();
                if (texture)
                {
                    // Wraps the whole texture with a centered pivot at 100 pixels per unit, the
                    // same settings IconSprites uses for its baked sprites.
                    return Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f), 100f);
                }
            }
            catch (Exception e)
            {
                // Only a throwing Texture2D load is logged; if that load just returns null, null
                // comes back silently.
                CartographerPlugin.Log.LogWarning("Couldn't load icon '" + key + "', using a shape instead: " + e.Message);
            }

            return null;
        }
    }
}
