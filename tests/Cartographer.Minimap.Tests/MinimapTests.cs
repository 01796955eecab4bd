/*
 * Drives the whole minimap through the Scene host by loading the plug-in, pressing its hotkeys and
 * running frames, then reads back the HUD layout, icon positions, icon sprites and the terrain
 * camera. Each test starts from the fresh run Scene builds, with the player at the origin facing
 * north and default settings. The expected numbers follow from those defaults: a 260 px map in the
 * top-left corner, a zoom of 70 m, and icons placed at PixelsPerMeter. A Frame call is needed
 * after any change before the UI reflects it.
 */
using System;
using System.Linq;
using BepInEx.Configuration;
using RiskOfOptions;
using RoR2;
using RoR2.UI;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.UI;
using Xunit;

namespace Cartographer.Tests
{
    public class MinimapTests : Scene
    {
        [Fact]
        public void LoadBindsEverySettingRegistersItWithTheOptionsMenuAndStartsTheController()
        {
            // Each Category is expected to add five options on top of 32 general ones, so adding a
            // category or a per-category setting changes this count.
            int categories = Enum.GetValues(typeof(Category)).Length;
            Assert.Equal(32 + 5 * categories, ModSettingsManager.Options.Count);
            // Distinct keeps first-seen order, so this also checks that the 32 general options are
            // registered section by section in exactly this order.
            Assert.Equal(new[] { "1. General", "2. Layout", "3. Map", "4. Expanded Map", "5. Terrain" },
                ModSettingsManager.Options.Take(32).Select(o => o.Entry.Section).Distinct());
            Assert.Equal(12f, Plugin.Config["Icon: Shrine", "Size"].BoxedValue);
            Assert.Equal(true, Plugin.Config["Icon: Teleporter", "Clamp To Edge"].BoxedValue);
            // The last option keyed Color must be the Player category's colour entry, the same
            // object rather than an equal one, so Player's options are expected to be registered
            // last.
            Assert.Same(MinimapConfig.Get(Category.Player).Color, ModSettingsManager.Options.Last(o => o.Entry.Key == "Color").Entry);
            // The controller must sit on a GameObject named Cartographer, and RuleTests also finds
            // it by that name.
            Assert.NotNull(GameObject.Find("Cartographer").GetComponent<MinimapController>());
        }

        [Fact]
        public void HotkeysToggleExpandAndZoomTheActiveMode()
        {
            // A first frame builds the map UI before any key is pressed.
            Frame();
            Press(KeyCode.M);
            // M switches to the expanded map, which is centred on screen and 720 px square.
            Assert.Equal((new Vector2(0.5f, 0.5f), new Vector2(720f, 720f)), (Root.anchorMin, Root.sizeDelta));
            Press(KeyCode.Equals);
            // Equals zooms the mode that is showing by dividing its zoom by 1.25, so the expanded
            // zoom of 220 becomes 176.
            Assert.Equal(220f / 1.25f, MinimapConfig.ExpandedZoom.Value);
            Press(KeyCode.M);
            Press(KeyCode.Minus);
            // After M returns to the small map, Minus multiplies that map's own zoom by 1.25 (70
            // becomes 87.5), and the size goes back to 260.
            Assert.Equal((70f * 1.25f, new Vector2(260f, 260f)), (MinimapConfig.Zoom.Value, Root.sizeDelta));
            // N hides and shows the map by toggling the root's active flag.
            Press(KeyCode.N);
            Assert.False(Root.gameObject.activeSelf);
            Press(KeyCode.N);
            Assert.True(Root.gameObject.activeSelf);
        }

        [Fact]
        public void EachFrameTheMapIsLaidOutAndEveryTrackedObjectPlacedAroundThePlayer()
        {
            // A chest 35 m due north of the player, who stands at the origin.
            New<PurchaseInteraction>("Chest1", new Vector3(0f, 0f, 35f)).gameObject.AddComponent<ChestBehavior>();
            Frame();

            // Default layout: anchored top-left, 20 px in from both edges, 260 px square.
            Assert.Equal((new Vector2(0f, 1f), new Vector2(20f, -20f), new Vector2(260f, 260f)), (Root.anchorMin, Root.anchoredPosition, Root.sizeDelta));
            RectTransform chest = Icon(Category.SmallChest);
            // North is up while the camera looks north, so 35 m maps to 35 × 127 / 70 = 63.5 px up
            // and nothing across.
            Assert.Equal(35f * PixelsPerMeter, chest.anchoredPosition.y, 3);
            Assert.Equal(0f, chest.anchoredPosition.x, 3);
            // Small chests default to a 10 px light grey square.
            Assert.Equal((10f, new Color(0.95f, 0.95f, 0.95f)), (chest.sizeDelta.x, ImageOf(chest).color));
            Assert.Same(IconSprites.Icon(IconShape.Square), ImageOf(chest).sprite);
            // The north marker sits 125 px above the centre.
            Assert.Equal(new Vector2(0f, 125f), Part("North").anchoredPosition);
            Assert.Equal(0f, Part("Player").localEulerAngles.z, 3);

            // Turning the camera to face east (yaw 90) turns the map with it; the 30° pitch leaves
            // the expected values unchanged.
            SceneCam.transform.eulerAngles = new Vector3(30f, 90f, 0f);
            Frame();
            // The chest is still north, so it now lies to the left at x = -63.5 px.
            Assert.Equal(-35f * PixelsPerMeter, Icon(Category.SmallChest).anchoredPosition.x, 3);
            Assert.Equal(new Vector2(-125f, 0f).x, Part("North").anchoredPosition.x, 3);
            // The player still faces north, so its arrow turns 90° against the rotated map.
            Assert.Equal(90f, Part("Player").localEulerAngles.z, 3);
        }

        [Fact]
        public void InteractablesAreTrackedClassifiedAndDroppedWhenGone()
        {
            // A Duplicator counts as a printer, a TeleporterInteraction as the teleporter, and a
            // BarrelInteraction as a barrel.
            var printer = New<PurchaseInteraction>("Duplicator", new Vector3(10f, 0f, 0f));
            New<TeleporterInteraction>("Teleporter1", new Vector3(-10f, 0f, 0f));
            New<BarrelInteraction>("Barrel1", new Vector3(0f, 0f, -10f));
            Frame();
            Assert.Single(Icons(Category.Printer));
            Assert.Single(Icons(Category.Teleporter));
            Assert.Single(Icons(Category.Barrel));

            // Marking the printer unavailable and destroying the teleporter must each remove that
            // icon on the next frame.
            printer.available = false;
            UnityEngine.Object.Destroy(GameObject.Find("Teleporter1"));
            Frame();
            Assert.Empty(Icons(Category.Printer));
            Assert.Empty(Icons(Category.Teleporter));
        }

        [Fact]
        public void TheTerrainIsRenderedFromAboveThePlayerIntoASquareTexture()
        {
            // The player is moved off the origin and 20 m up, and the camera is yawed 45°, to show
            // that the terrain camera follows both.
            Player.transform.position = new Vector3(4f, 20f, -6f);
            SceneCam.transform.eulerAngles = new Vector3(0f, 45f, 0f);
            RenderSettings.fog = true;
            QualitySettings.shadowDistance = 80f;
            bool fogWhileRendering = true;
            // Records whether fog or shadows were on during the last camera render; both must be
            // off while the terrain renders.
            Camera.onPreRender = c => fogWhileRendering = RenderSettings.fog || QualitySettings.shadowDistance != 0f;
            Frame();

            Camera terrain = GameObject.Find("Cartographer Terrain Camera").GetComponent<Camera>();
            // Expected to stay disabled between frames.
            Assert.False(terrain.enabled);
            // The terrain camera sits 1500 m straight above the player: 20 + 1500 = 1520.
            Assert.Equal(new Vector3(4f, 1520f, -6f), terrain.transform.position);
            // Pitch 90 looks straight down, and yaw 45 follows the scene camera.
            Assert.Equal(new Vector3(90f, 45f, 0f), terrain.transform.eulerAngles);
            // Clip planes at 1475 and 1750 m from the camera keep everything from 25 m above the
            // player to 250 m below it.
            Assert.Equal((1475f, 1750f), (terrain.nearClipPlane, terrain.farClipPlane));
            // The field of view shows ±70 m, the default zoom, at a distance of 1500 m:
            // 2·atan(70/1500) ≈ 5.34°.
            Assert.Equal(2f * Math.Atan(70.0 / 1500.0) * 180.0 / Math.PI, terrain.fieldOfView, 3);
            Assert.Equal(256, terrain.targetTexture.width);
            // The terrain is shown through a RawImage, the mask's only child, at 90% opacity.
            RawImage image = Children(Part("Mask")).Single().GetComponent<RawImage>();
            Assert.True(image.enabled && image.texture != null && image.texture.width == 256);
            Assert.Equal(new Color(1f, 1f, 1f, 0.9f), image.color);
            // Fog and shadow distance are switched off for the terrain render and restored
            // afterwards.
            Assert.False(fogWhileRendering);
            Assert.Equal((true, 80f), (RenderSettings.fog, QualitySettings.shadowDistance));

            // With rotation off, the terrain camera keeps north up at yaw 0.
            MinimapConfig.RotateWithCamera.Value = false;
            Frame(1f);
            Assert.Equal(new Vector3(90f, 0f, 0f), terrain.transform.eulerAngles);
        }

        [Fact]
        public void WithGameIconsACategoryUsesTheGamesIconAndTheOthersTheirShapes()
        {
            var icon = Sprite.Create(new Texture2D(16, 16, TextureFormat.RGBA32, false), new Rect(0, 0, 16, 16), new Vector2(0.5f, 0.5f), 100f);
            // Only the shrine has a game icon in the catalogue, so the printer falls back to its
            // shape.
            Addressables.Catalog["RoR2/Base/ShrineIcon.png"] = icon;
            New<PurchaseInteraction>("ShrineChance", new Vector3(5f, 0f, 5f)).isShrine = true;
            New<PurchaseInteraction>("Duplicator", new Vector3(-5f, 0f, 5f));
            Frame();

            Assert.Same(icon, ImageOf(Icon(Category.Shrine)).sprite);
            // Game icons are drawn 8 px larger than the configured size: 12 + 8 = 20.
            Assert.Equal(12f + 8f, Icon(Category.Shrine).sizeDelta.x);
            Assert.Same(IconSprites.Icon(IconShape.Diamond), ImageOf(Icon(Category.Printer)).sprite);

            // The Shapes style replaces the game icon with the shrine's triangle at the plain
            // configured size.
            MinimapConfig.IconStyle.Value = IconStyle.Shapes;
            Frame();
            Assert.Same(IconSprites.Icon(IconShape.Triangle), ImageOf(Icon(Category.Shrine)).sprite);
            Assert.Equal(12f, Icon(Category.Shrine).sizeDelta.x);
        }
    }
}
