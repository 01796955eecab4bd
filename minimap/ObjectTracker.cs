/*
 * Keeps a list of interactable objects found by polling the game's InstanceTracker lists, with one
 * TrackedObject per GameObject. Tick increments a stamp, visits each list, adds GameObjects it has
 * not seen before, and refreshes LastSeen on the ones it already knows. It then drops entries that
 * were not seen this tick or whose source component was destroyed. A category is fixed once, on
 * the first visit, from the component kind, other components and the lowercased name. Used state
 * and rarity color are read live from the source component each time they are queried.
 */
using System.Collections.Generic;
using RoR2;
using UnityEngine;

namespace Cartographer
{
    /// <summary>
    /// Source is cast according to Kind, so the two must always describe the same component type.
    /// </summary>
    internal sealed class TrackedObject
    {
        public GameObject GameObject;
        public Transform Transform;
        public Category Category;
        public Component Source;
        public SourceKind Kind;
        /// <summary>
        /// GameObject instance ID, used as the byGameObject key.
        /// </summary>
        public int Id;
        /// <summary>
        /// Stamp of the last Tick that found this object in an instance list.
        /// </summary>
        public int LastSeen;

        /// <summary>
        /// Whether the object has already been consumed.
        /// </summary>
        public bool IsUsed
        {
            get
            {
                switch (Kind)
                {
                    case SourceKind.Purchase: return !((PurchaseInteraction)Source).available;
                    case SourceKind.Picker: return !((PickupPickerController)Source).available;
                    // Barrels count as used once opened.
                    case SourceKind.Barrel: return ((BarrelInteraction)Source).Networkopened;
                    case SourceKind.Generic: return ((GenericInteraction)Source).interactability == Interactability.Disabled;
                    // Teleporters and world pickups never report as used.
                    default: return false;
                }
            }
        }

        /// <summary>
        /// World pickups can take their rarity's color; every other category keeps its
        /// configured color.
        /// </summary>
        public Color? ColorOverride
        {
            get
            {
                // Null tells Render to keep the category's configured color.
                if (Kind != SourceKind.Pickup || !MinimapConfig.ItemsUseRarityColor.Value) return null;
                var pickup = PickupCatalog.GetPickupDef(((GenericPickupController)Source).pickup.pickupIndex);
                if (pickup == null) return null;
                Color col = pickup.baseColor;
                // Alpha is forced to 1 so the rarity color is always opaque.
                col.a = 1f;
                return col;
            }
        }
    }

    /// <summary>
    /// Discovers interactables by polling the game's instance lists rather than by
    /// patching spawn and destroy.
    /// </summary>
    internal sealed class ObjectTracker
    {
        public readonly List<TrackedObject> Objects = new List<TrackedObject>();
        /// <summary>
        /// Lets Visit find an existing entry by instance ID without scanning Objects.
        /// </summary>
        private readonly Dictionary<int, TrackedObject> byGameObject = new Dictionary<int, TrackedObject>();
        private int stamp;

        public void Tick()
        {
            stamp++;
            // Lists are visited in a fixed order, and the first list to reach a GameObject decides
            // its kind and category. A GameObject carrying both PurchaseInteraction and
            // GenericInteraction is therefore classed as a purchase.
            foreach (var t in InstanceTracker.GetInstancesList<TeleporterInteraction>())
                Visit(t, SourceKind.Teleporter);
            foreach (var p in InstanceTracker.GetInstancesList<PurchaseInteraction>())
                Visit(p, SourceKind.Purchase);
            foreach (var p in InstanceTracker.GetInstancesList<PickupPickerController>())
                Visit(p, SourceKind.Picker);
            foreach (var b in InstanceTracker.GetInstancesList<BarrelInteraction>())
                Visit(b, SourceKind.Barrel);
            foreach (var g in InstanceTracker.GetInstancesList<GenericPickupController>())
                Visit(g, SourceKind.Pickup);
            // Generic interactables: portals, and anything else lands in Other.
            foreach (var g in InstanceTracker.GetInstancesList<GenericInteraction>())
                Visit(g, SourceKind.Generic);

            // Walks backwards and swap-removes: the element moved into slot i comes from an index
            // already checked, so nothing is skipped, but the order of Objects is not kept.
            for (int i = Objects.Count - 1; i >= 0; i--)
            {
                var obj = Objects[i];
                // The destroyed-source check drops entries whose component is gone, even if the
                // GameObject was still listed.
                if (obj.LastSeen != stamp || !obj.Source)
                {
                    byGameObject.Remove(obj.Id);
                    int last = Objects.Count - 1;
                    Objects[i] = Objects[last];
                    Objects.RemoveAt(last);
                }
            }
        }

        public void Clear()
        {
            Objects.Clear();
            byGameObject.Clear();
        }

        private void Visit(MonoBehaviour component, SourceKind kind)
        {
            // Skips components that are already destroyed.
            if (!component) return;
            var go = component.gameObject;
            int id = go.GetInstanceID();

            // Repeat visits only refresh the stamp; the kind and category from the first visit
            // stay.
            if (byGameObject.TryGetValue(id, out var existing))
            {
                existing.LastSeen = stamp;
                return;
            }

            var obj = new TrackedObject
            {
                GameObject = go,
                Transform = go.transform,
                Category = Classify(component, kind),
                Source = component,
                Kind = kind,
                Id = id,
                LastSeen = stamp,
            };
            byGameObject[id] = obj;
            Objects.Add(obj);
        }

        private static Category Classify(MonoBehaviour component, SourceKind kind)
        {
            var go = component.gameObject;
            // Lowercased so every name test below is case-insensitive; the literals must therefore
            // be lowercase too.
            string name = go.name.ToLowerInvariant();

            switch (kind)
            {
                case SourceKind.Teleporter:
                    return Category.Teleporter;

                case SourceKind.Purchase:
                    return ClassifyPurchase((PurchaseInteraction)component, go, name);

                case SourceKind.Picker:
                    // Pickers are split by name: scrappers, then names with "option" as void
                    // chests, and everything else as items.
                    return name.Contains("scrapper") ? Category.Scrapper
                         : name.Contains("option") ? Category.VoidChest
                         : Category.Item;

                case SourceKind.Barrel:
                    return Category.Barrel;

                case SourceKind.Pickup:
                    return Category.Item;

                default:
                    // Generic interactables are portals when their name contains "portal";
                    // anything else goes to Other.
                    return name.Contains("portal") ? Category.Portal : Category.Other;
            }
        }

        /// <summary>
        /// Returns the first matching rule. The flags and component checks for shrines and drones
        /// come first, then name matches from most to least specific.
        /// </summary>
        private static Category ClassifyPurchase(PurchaseInteraction pi, GameObject go, string name)
        {
            // The shrine flag catches shrines whose names lack the word.
            if (pi.isShrine || name.Contains("shrine")) return Category.Shrine;
            if (pi.isDrone || go.GetComponent<SummonMasterBehavior>()) return Category.Drone;

            // Order matters: the more specific names are checked before the generic
            // shop and chest checks.
            if (name.Contains("duplicator")) return Category.Printer;
            if (name.Contains("cauldron")) return Category.Cauldron;
            if (go.GetComponent<PortalStatueBehavior>() || name.Contains("newtstatue")) return Category.NewtAltar;
            if (name.Contains("lunarchest")) return Category.LunarPod;
            if (name.Contains("equipmentbarrel")) return Category.EquipmentBarrel;
            if (name.Contains("goldchest")) return Category.LegendaryChest;
            // Checked before the generic chest rule so void chests are not counted as small
            // chests.
            if (name.Contains("void")) return Category.VoidChest;
            if (name.Contains("categorychest")) return Category.CategoryChest;
            if (go.GetComponent<ShopTerminalBehavior>()) return Category.Shop;
            // Checked before the plain "chest" match so large chests are not counted as small
            // chests.
            if (name.Contains("chest2")) return Category.LargeChest;
            if (go.GetComponent<ChestBehavior>() || name.Contains("chest") || name.Contains("lockbox")) return Category.SmallChest;

            return Category.Other;
        }
    }
}
