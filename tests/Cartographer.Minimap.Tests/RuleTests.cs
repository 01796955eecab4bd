/*
 * Checks the rules behind the minimap one at a time. These cover how the object tracker classifies
 * and keeps interactables, how icons are pinned, faded and coloured, and how characters map to
 * categories. They also cover hotkeys, zoom limits, typing guards, how often the terrain is
 * redrawn, what the baked sprites contain, and how game icons are loaded and cached. Most tests go
 * through Scene and Frame. The classification and tracker tests call Tick on an ObjectTracker
 * directly, and the sprite tests read pixels from IconSprites and GameIcons without running any
 * frame.
 */
using System;
using System.Linq;
using BepInEx.Configuration;
using RoR2;
using RoR2.UI;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.EventSystems;
using Xunit;

namespace Cartographer.Tests
{
    public class RuleTests : Scene
    {
        /// <summary>
        /// Rows show precedence: the shrine, drone, summon and shop flags outrank the name, so a
        /// Duplicator with the shrine flag is a Shrine and a Chest2 with a shop terminal is a Shop;
        /// unmatched names such as Bench and Statue become Other.
        /// </summary>
        [Theory]
        [InlineData("Purchase", "VoidChest", "", Category.VoidChest)]
        [InlineData("Purchase", "Chest2", "", Category.LargeChest)]
        [InlineData("Purchase", "Duplicator", "", Category.Printer)]
        [InlineData("Purchase", "Duplicator", "shrine", Category.Shrine)]
        [InlineData("Purchase", "Turret1", "drone", Category.Drone)]
        [InlineData("Purchase", "Duplicator", "summon", Category.Drone)]
        [InlineData("Purchase", "LunarCauldron", "", Category.Cauldron)]
        [InlineData("Purchase", "NewtStatue", "", Category.NewtAltar)]
        [InlineData("Purchase", "LunarChest", "", Category.LunarPod)]
        [InlineData("Purchase", "EquipmentBarrel", "", Category.EquipmentBarrel)]
        [InlineData("Purchase", "GoldChest", "", Category.LegendaryChest)]
        [InlineData("Purchase", "CategoryChestHealing", "", Category.CategoryChest)]
        [InlineData("Purchase", "Chest2", "shop", Category.Shop)]
        [InlineData("Purchase", "Lockbox", "", Category.SmallChest)]
        [InlineData("Purchase", "Bench", "", Category.Other)]
        [InlineData("Picker", "Scrapper", "", Category.Scrapper)]
        [InlineData("Picker", "OptionPickup", "", Category.VoidChest)]
        [InlineData("Picker", "CommandCube", "", Category.Item)]
        [InlineData("Generic", "PortalShop", "", Category.Portal)]
        [InlineData("Generic", "Statue", "", Category.Other)]
        public void InteractablesAreClassifiedByComponentAndName(string kind, string name, string flag, Category expected)
        {
            // The kind chooses which component the tracker finds the object by.
            MonoBehaviour source = kind switch
            {
                "Purchase" => New<PurchaseInteraction>(name, Vector3.zero),
                "Picker" => New<PickupPickerController>(name, Vector3.zero),
                _ => New<GenericInteraction>(name, Vector3.zero),
            };
            if (flag == "shrine") ((PurchaseInteraction)source).isShrine = true;
            if (flag == "drone") ((PurchaseInteraction)source).isDrone = true;
            // Summon and shop are extra components added to the same GameObject rather than
            // fields.
            if (flag == "summon") source.gameObject.AddComponent<SummonMasterBehavior>();
            if (flag == "shop") source.gameObject.AddComponent<ShopTerminalBehavior>();
            // A fresh tracker needs one Tick to find objects, and it must find exactly this one.
            var tracker = new ObjectTracker();
            tracker.Tick();
            Assert.Equal(expected, Assert.Single(tracker.Objects).Category);
        }

        [Fact]
        public void TheTrackerKeepsTheFirstListedSourceDropsWhatIsGoneAndReadsUseFromTheSource()
        {
            // The teleporter also carries a PurchaseInteraction but must be tracked once, as a
            // Teleporter, so five components give four objects.
            var teleporter = New<TeleporterInteraction>("Teleporter1", Vector3.zero);
            teleporter.gameObject.AddComponent<PurchaseInteraction>();
            var picker = New<PickupPickerController>("Scrapper", Vector3.zero);
            var barrel = New<BarrelInteraction>("Barrel1", Vector3.zero);
            var portal = New<GenericInteraction>("PortalGold", Vector3.zero);
            var tracker = new ObjectTracker();
            tracker.Tick();
            Assert.Equal(4, tracker.Objects.Count);
            Assert.Equal(Category.Teleporter, tracker.Objects.Single(o => o.GameObject == teleporter.gameObject).Category);
            Assert.DoesNotContain(tracker.Objects, o => o.IsUsed);

            // Each source shows use in its own way: a picker's available flag, a barrel's opened
            // flag, or a generic interaction's interactability.
            picker.available = false;
            barrel.Networkopened = true;
            portal.interactability = Interactability.Disabled;
            // IsUsed is read from the source on access, so the changes show without another Tick.
            Assert.Equal(3, tracker.Objects.Count(o => o.IsUsed));

            // Destroying only the picker component, and removing the barrel from InstanceTracker
            // while its GameObject lives on, must each drop that object on the next Tick.
            UnityEngine.Object.Destroy(picker);
            InstanceTracker.Remove(barrel);
            tracker.Tick();
            // Sorted by name so the check does not depend on tracking order.
            Assert.Equal(new[] { "PortalGold", "Teleporter1" }, tracker.Objects.Select(o => o.GameObject.name).OrderBy(n => n));
        }

        /// <summary>
        /// At the default zoom, 70 m fills 127 px, and an object beyond the edge is drawn 115 px
        /// from the centre. On the circle, a teleporter to the north-east lands at 115 × cos 45° ≈
        /// 81.32 on each axis; on the square it goes to the corner at (115, 115).
        /// </summary>
        [Theory]
        [InlineData(MapShape.Circle, 81.32f, 81.32f, false)]
        [InlineData(MapShape.Square, 115f, 115f, true)]
        public void OutOfRangeObjectsArePinnedToTheEdgeOrHidden(MapShape shape, float x, float y, bool cornerChestShown)
        {
            MinimapConfig.Shape.Value = shape;
            New<TeleporterInteraction>("Teleporter1", new Vector3(300f, 0f, 300f));
            // A small chest 300 m south is out of range and is hidden rather than pinned.
            New<PurchaseInteraction>("Chest1", new Vector3(300f, 0f, -300f));
            // A large chest at (-60, 60) is 84.9 m away, beyond the circle's 70 m, but within 70 m
            // on each axis, so only the square shows it.
            New<PurchaseInteraction>("Chest2", new Vector3(-60f, 0f, 60f));
            Frame();
            Vector2 pinned = Icon(Category.Teleporter).anchoredPosition;
            // Rounded to two places because the pinned position comes from trigonometry.
            Assert.Equal((x, y), ((float)Math.Round(pinned.x, 2), (float)Math.Round(pinned.y, 2)));
            Assert.Empty(Icons(Category.SmallChest));
            Assert.Equal(cornerChestShown, Icons(Category.LargeChest).Count == 1);
        }

        [Fact]
        public void UsedObjectsAreHiddenOrFadedWithTheirHeightArrow()
        {
            // An opened barrel 20 m above the player and an unused one 20 m below.
            New<BarrelInteraction>("Barrel1", new Vector3(5f, 20f, 0f)).Networkopened = true;
            New<BarrelInteraction>("Barrel2", new Vector3(-5f, -20f, 0f));
            Frame();
            RectTransform below = Icon(Category.Barrel);
            // Used objects are hidden by default, so only the lower barrel shows: opaque, with its
            // height arrow turned 180° to point down.
            Assert.Equal((1f, 180f), (ImageOf(below).color.a, Height(below).localEulerAngles.z));

            MinimapConfig.HideUsed.Value = false;
            Frame();
            // The upper barrel is picked out by its x of +5 m.
            RectTransform above = Icons(Category.Barrel).Single(i => i.anchoredPosition.x > 0);
            // Shown but used, the icon and its height arrow both fade to 35%, and the arrow points
            // up at 0°.
            Assert.Equal(0.35f, ImageOf(above).color.a, 3);
            Assert.True(Height(above).gameObject.activeSelf);
            Assert.Equal((0f, 0.35f), (Height(above).localEulerAngles.z, (float)Math.Round(ImageOf(Height(above)).color.a, 3)));
        }

        [Fact]
        public void ItemsTakeTheirRarityColourUnlessThatIsTurnedOff()
        {
            // The pickup's colour comes from its PickupDef registered in PickupCatalog.
            New<GenericPickupController>("GenericPickup", new Vector3(3f, 0f, 3f)).pickup.pickupIndex = PickupCatalog.Add(new PickupDef { baseColor = new Color(0.2f, 0.4f, 0.6f, 0.5f) });
            Frame();
            // The rarity colour keeps its RGB but is drawn opaque: alpha 0.5 becomes 1.
            Assert.Equal(new Color(0.2f, 0.4f, 0.6f, 1f), ImageOf(Icon(Category.Item)).color);
            MinimapConfig.ItemsUseRarityColor.Value = false;
            Frame();
            Assert.Equal(Color.white, ImageOf(Icon(Category.Item)).color);
        }

        [Fact]
        public void CharactersBecomePlayerAllyEnemyOrBossIconsAndNeutralOnesAreSkipped()
        {
            // Friend is player-controlled and faces east, so its icon turns -90° on a north-up
            // map.
            Body("Friend", new Vector3(10f, 0f, 0f), TeamIndex.Player, player: true, facing: new Vector3(1f, 0f, 0f));
            // Player control alone does not make a Player icon: Rival is on the monster team and
            // counts as an enemy along with Lemurian.
            Body("Rival", new Vector3(0f, 0f, 10f), TeamIndex.Monster, player: true);
            Body("Drone", new Vector3(-10f, 0f, 0f), TeamIndex.Player);
            Body("Lemurian", new Vector3(0f, 0f, -10f), TeamIndex.Monster);
            // The boss flag makes a monster a Boss rather than an Enemy.
            Body("Titan", new Vector3(20f, 0f, 0f), TeamIndex.Monster).isBoss = true;
            // Neutral and teamless bodies get no icon, nor does the dead monster below.
            Body("Beetle", new Vector3(5f, 0f, 5f), TeamIndex.Neutral);
            Body("Ghost", new Vector3(6f, 0f, 6f), TeamIndex.None);
            Body("Corpse", new Vector3(7f, 0f, 7f), TeamIndex.Monster).healthComponent.alive = false;
            Frame();
            // Only Friend is in the Player layer; the local player that Scene builds is not among
            // its icons.
            Assert.Equal(-90f, Icon(Category.Player).localEulerAngles.z);
            Assert.Equal(2, Icons(Category.Enemy).Count);
            // Drone is an ally with no CharacterDirection, so its icon is not turned.
            Assert.Equal(0f, Icon(Category.Ally).localEulerAngles.z);
            Assert.Single(Icons(Category.Boss));
        }

        [Fact]
        public void ZoomIsClampedAndExpandIsIgnoredWhileTheMapIsHidden()
        {
            // Zooming in divides by 1.25: 16 / 1.25 = 12.8, clamped up to 15.
            MinimapConfig.Zoom.Value = 16f;
            Press(KeyCode.Equals);
            Assert.Equal(15f, MinimapConfig.Zoom.Value);
            // Zooming out multiplies by 1.25: 590 × 1.25 = 737.5, clamped down to 600.
            MinimapConfig.Zoom.Value = 590f;
            Press(KeyCode.Minus);
            Assert.Equal(600f, MinimapConfig.Zoom.Value);

            // M pressed while the map is hidden must not expand it, so the map comes back at 260
            // px.
            Press(KeyCode.N);
            Press(KeyCode.M);
            Press(KeyCode.N);
            Assert.Equal(new Vector2(260f, 260f), Root.sizeDelta);
        }

        [Fact]
        public void AShortcutFiresOnlyWithItsModifiersHeld()
        {
            // The toggle now needs Left Shift held together with N.
            MinimapConfig.ToggleKey.Value = new KeyboardShortcut(KeyCode.N, KeyCode.LeftShift);
            Press(KeyCode.N);
            Assert.True(Root.gameObject.activeSelf);
            // Shift is held across the whole Press so the modifier is down in the same frame that
            // sees N.
            Input.Press(KeyCode.LeftShift);
            Press(KeyCode.N);
            Input.Release(KeyCode.LeftShift);
            Assert.False(Root.gameObject.activeSelf);
        }

        [Theory]
        [InlineData("chat")]
        [InlineData("console")]
        [InlineData("input field")]
        public void NoKeyActsWhileTheUserIsTyping(string where)
        {
            // A frame first so the map exists before the typing state is set up.
            Frame();
            // Each case puts the game in a typing state: chat input open, a console window
            // present, or a TMP input field selected.
            if (where == "chat") New<ChatBox>("Chat", Vector3.zero).showInput = true;
            if (where == "console") New<ConsoleWindow>("Console", Vector3.zero);
            if (where == "input field")
            {
                EventSystem.current = New<EventSystem>("EventSystem", Vector3.zero);
                EventSystem.current.currentSelectedGameObject = New<TMPro.TMP_InputField>("Field", Vector3.zero).gameObject;
            }
            // N would normally hide the map; here it must stay shown.
            Press(KeyCode.N);
            Assert.True(Root.gameObject.activeSelf);
        }

        [Fact]
        public void TheMapHidesWithoutARunOrHudAndForgetsTrackedObjectsWhenTheRunEnds()
        {
            New<BarrelInteraction>("Barrel2", new Vector3(5f, 0f, 0f));
            Frame();
            // The tracker is a private field, read by reflection so the test can see objects that
            // the hidden map does not draw.
            var tracker = (ObjectTracker)typeof(MinimapController).GetField("tracker", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                .GetValue(GameObject.Find("Cartographer").GetComponent<MinimapController>());
            Assert.Single(tracker.Objects);

            // Without a HUD the map hides but keeps what it tracks.
            LocalUserManager.GetFirstLocalUser().cameraRigController.hud = null;
            Frame();
            Assert.False(Root.gameObject.activeSelf);
            Assert.Single(tracker.Objects);

            // Once the run is gone the tracker must be emptied, so objects do not carry over into
            // another run.
            UnityEngine.Object.Destroy(Run.instance);
            Frame();
            Assert.Empty(tracker.Objects);
        }

        [Fact]
        public void TheTerrainIsRedrawnNoMoreOftenThanItsRefreshRateAndAtDoubleResolutionWhenExpanded()
        {
            int renders = 0;
            Camera.onPreRender = c => renders++;
            // At 10 fps the terrain may render once per 0.1 s; eight 0.03 s frames cover 0.24 s
            // and are expected to give three renders, not eight.
            MinimapConfig.TerrainFps.Value = 10;
            for (int i = 0; i < 8; i++) Frame(0.03f);
            Assert.Equal(3, renders);

            // M is held through a single one-second frame before the texture size is read.
            Input.Press(KeyCode.M);
            Frame(1f);
            Input.Release(KeyCode.M);
            // When expanded, the terrain texture doubles from 256 to 512.
            Assert.Equal(512, GameObject.Find("Cartographer Terrain Camera").GetComponent<Camera>().targetTexture.width);
        }

        /// <summary>
        /// Each row gives a point that lies inside its shape, such as the ring's band at x = 0.62.
        /// </summary>
        [Theory]
        [InlineData(IconShape.Circle, 0f, 0f)]
        [InlineData(IconShape.Square, 0.7f, 0.7f)]
        [InlineData(IconShape.Diamond, 0f, 0.8f)]
        [InlineData(IconShape.Triangle, 0f, 0.7f)]
        [InlineData(IconShape.Ring, 0.62f, 0f)]
        [InlineData(IconShape.Star, 0f, 0.8f)]
        [InlineData(IconShape.Cross, 0.7f, 0f)]
        public void BakedShapesAreOpaqueInsideAndClearOutside(IconShape shape, float x, float y)
        {
            Texture2D texture = IconSprites.Icon(shape).texture;
            Color32[] pixels = texture.GetPixels32();
            // Maps a shape coordinate to a texel column or row, with ±1.18 spanning the 64 px
            // texture: 0 gives 32, and 0.7 gives (0.7 / 1.18 + 1) / 2 × 64 ≈ 50.98, truncated to
            // 50.
            Func<float, int> texel = p => (int)((p / 1.18f + 1f) / 2f * 64f);
            // Pixels run row by row, so the index is row × 64 + column; a pixel inside the shape
            // must be opaque with full red.
            Assert.Equal(255, pixels[texel(y) * 64 + texel(x)].a);
            Assert.Equal(255, pixels[texel(y) * 64 + texel(x)].r);
            // Pixel 0 is a corner and must be fully clear.
            Assert.Equal(0, pixels[0].a);
        }

        [Fact]
        public void MasksAndTheArrowAreBakedToo()
        {
            Color32[] circle = IconSprites.Mask(MapShape.Circle).texture.GetPixels32();
            // The circle mask is 256 px: opaque at the centre (index 128 × 256 + 128) and clear in
            // the corner.
            Assert.Equal((255, 0), (circle[128 * 256 + 128].a, circle[0].a));
            // The square mask is opaque everywhere.
            Assert.All(IconSprites.Mask(MapShape.Square).texture.GetPixels32(), p => Assert.Equal(255, p.a));
            Color32[] arrow = IconSprites.Arrow().texture.GetPixels32();
            // The arrow texture spans ±1.14 over 64 px: 0.8 gives texel 54, which is inside, and
            // -0.65 gives texel 13, which is outside.
            Func<float, int> texel = p => (int)((p / 1.14f + 1f) / 2f * 64f);
            Assert.Equal((255, 0), (arrow[texel(0.8f) * 64 + texel(0f)].a, arrow[texel(-0.65f) * 64 + texel(0f)].a));
        }

        [Fact]
        public void GameIconsLoadAsSpriteThenAsTextureAndCacheFailures()
        {
            var sprite = Sprite.Create(new Texture2D(8, 8, TextureFormat.RGBA32, false), new Rect(0, 0, 8, 8), new Vector2(0.5f, 0.5f), 100f);
            var texture = new Texture2D(16, 16, TextureFormat.RGBA32, false);
            // The teleporter's entry is a Sprite and is returned as it is.
            Addressables.Catalog["RoR2/Base/Common/MiscIcons/texTeleporterIconOutlined.png"] = sprite;
            // The printer's entry is a bare Texture2D, which comes back wrapped in a sprite over
            // that same texture.
            Addressables.Catalog["RoR2/Base/PrinterIcon_1.png"] = texture;
            Assert.Same(sprite, GameIcons.Get(Category.Teleporter));
            Assert.Same(texture, GameIcons.Get(Category.Printer).texture);
            // The shrine's path has nothing in the catalogue yet, and Enemy gets no game icon, so
            // both give null.
            Assert.Null(GameIcons.Get(Category.Shrine));
            Assert.Null(GameIcons.Get(Category.Enemy));

            // Adding the shrine's texture after a failed lookup changes nothing because the miss
            // was cached, which is why Scene clears that cache.
            Addressables.Catalog["RoR2/Base/ShrineIcon.png"] = texture;
            Assert.Null(GameIcons.Get(Category.Shrine));
        }
    }
}
