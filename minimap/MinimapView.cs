/*
 * Builds a minimap UI under a given parent and redraws it on each Render call. Render sizes and
 * anchors the root, applies the configured shape as both border and mask, and projects tracked
 * objects and live character bodies onto the map plane around a center point. Each category has
 * its own container and icon pool: Render resets every pool's use count, PlaceIcon rents icons
 * through Rent, and pooled icons left unrented are deactivated afterwards. The projection state
 * (radius, pixels per meter, rotation sine and cosine, shape) is written at the start of Render
 * and read by PlaceIcon and Project, so those two only give sensible results inside a Render call.
 */
using System.Collections.Generic;
using RoR2;
using RoR2.UI;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Cartographer
{
    /// <summary>
    /// Owns the minimap's UI hierarchy and lays out icons.
    /// </summary>
    internal sealed class MinimapView
    {
        /// <summary>
        /// Top-level rect that every other element is parented under, so destroying its GameObject
        /// removes the whole view.
        /// </summary>
        public readonly RectTransform Root;

        private readonly Image border;                  // the map shape, as a highlight behind the mask
        /// <summary>
        /// Inset by the border width on each Render so the full-size border image shows only as a
        /// rim around it; its Mask clips the terrain child to the shape sprite.
        /// </summary>
        private readonly RectTransform maskRect;
        private readonly Image maskImage;
        private readonly RawImage terrainImage;
        /// <summary>
        /// A sibling of the mask, not a child, so icons are not clipped by the shape; PlaceIcon's
        /// edge test keeps them inside instead.
        /// </summary>
        private readonly RectTransform iconRoot;
        private readonly RectTransform playerArrow;
        private readonly Image playerArrowImage;
        private readonly RectTransform northRect;
        private readonly TextMeshProUGUI northText;

        /// <summary>
        /// Indexed by (int)Category, which only works while the enum's values run from zero without
        /// gaps.
        /// </summary>
        private readonly IconLayer[] layers = new IconLayer[System.Enum.GetValues(typeof(Category)).Length];

        /// <summary>
        /// Category containers are created in this order, and later UI siblings draw over earlier
        /// ones, so Player icons sit on top and Enemy icons at the bottom. Every Category value
        /// needs an entry here: Render walks all layers, and an unlisted category would leave a
        /// null slot.
        /// </summary>
        private static readonly Category[] DrawOrder =
        {
            Category.Enemy, Category.Ally, Category.Other, Category.Barrel, Category.Item, Category.Drone,
            Category.Shop, Category.SmallChest, Category.CategoryChest, Category.LargeChest,
            Category.EquipmentBarrel, Category.LunarPod, Category.VoidChest, Category.Scrapper,
            Category.Printer, Category.Cauldron, Category.Shrine, Category.NewtAltar,
            Category.LegendaryChest, Category.Portal, Category.Teleporter, Category.Boss, Category.Player,
        };

        // Per-frame projection state.
        private float radius, pixelsPerMeter;
        /// <summary>
        /// Cached once per Render so Project does no trigonometry per icon.
        /// </summary>
        private float rotSin, rotCos;
        /// <summary>
        /// Chooses between radial and square edge tests in PlaceIcon and in the north label
        /// placement.
        /// </summary>
        private bool circular;

        /// <summary>
        /// Builds the hierarchy once; config-dependent sprites, colors and sizes are applied later
        /// by Render.
        /// </summary>
        public MinimapView(Transform parent)
        {
            Root = NewRect("Cartographer Minimap", parent);
            // Keeps a layout group on the parent from moving the root; LayoutRoot positions it by
            // hand instead.
            Root.gameObject.AddComponent<LayoutElement>().ignoreLayout = true;
            Root.gameObject.AddComponent<Canvas>();

            // Stretched over the whole root; because the mask is inset later, only a ring of
            // borderWidth pixels stays visible.
            border = NewRect("Border", Root).gameObject.AddComponent<Image>();
            Stretch(border.rectTransform, 0);
            border.raycastTarget = false;

            maskRect = NewRect("Mask", Root);
            maskImage = maskRect.gameObject.AddComponent<Image>();
            maskImage.raycastTarget = false;
            var mask = maskRect.gameObject.AddComponent<Mask>();
            // The mask's own graphic stays visible, so the mask image also serves as the
            // background fill behind the terrain.
            mask.showMaskGraphic = true;

            terrainImage = NewRect("Terrain", maskRect).gameObject.AddComponent<RawImage>();
            Stretch(terrainImage.rectTransform, 0);
            terrainImage.raycastTarget = false;

            // Created after the mask, so icons draw above the terrain.
            iconRoot = NewRect("Icons", Root);
            Stretch(iconRoot, 0);

            foreach (var category in DrawOrder)
            {
                var container = NewRect(category.ToString(), iconRoot);
                Stretch(container, 0);
                layers[(int)category] = new IconLayer { Container = container };
            }

            // Created after the icon containers so the local player's arrow draws above every
            // icon, and the north label after it draws above the arrow.
            playerArrow = NewRect("Player", Root);
            playerArrowImage = playerArrow.gameObject.AddComponent<Image>();
            playerArrowImage.sprite = IconSprites.Arrow();
            playerArrowImage.raycastTarget = false;

            northRect = NewRect("North", Root);
            northRect.sizeDelta = new Vector2(24, 24);
            northText = northRect.gameObject.AddComponent<HGTextMeshProUGUI>();
            northText.text = "N";
            northText.fontSize = 18;
            northText.fontStyle = FontStyles.Bold;
            northText.alignment = TextAlignmentOptions.Center;
            northText.enableWordWrapping = false;
            northText.raycastTarget = false;
            northText.outlineWidth = 0.25f;
            northText.outlineColor = new Color32(0, 0, 0, 255);
        }

        /// <summary>
        /// Uses Unity's destroyed-object check, so this turns false once the root has been
        /// destroyed along with its parent.
        /// </summary>
        public bool IsAlive => Root;

        public void SetVisible(bool visible)
        {
            // Only calls SetActive when the state actually changes.
            if (Root && Root.gameObject.activeSelf != visible) Root.gameObject.SetActive(visible);
        }

        public void Destroy()
        {
            if (Root) Object.Destroy(Root.gameObject);
        }

        // ---------------------------------------------------------------- render

        /// <param name="yaw">Rotation in degrees about the world Y axis.</param>
        public void Render(Vector3 center, float yaw, CharacterBody localBody, IReadOnlyList<TrackedObject> objects, bool expanded, Texture terrain)
        {
            // Geometry first, since layout and icon placement both depend on it.
            float size = expanded ? MinimapConfig.ExpandedSize.Value : MinimapConfig.Size.Value;
            // Number of world meters between the view center and the map edge.
            float worldRadius = expanded ? MinimapConfig.ExpandedZoom.Value : MinimapConfig.Zoom.Value;
            float borderWidth = MinimapConfig.BorderWidth.Value;
            MapShape shape = MinimapConfig.Shape.Value;

            LayoutRoot(size, expanded);

            Sprite maskSprite = IconSprites.Mask(shape);
            border.sprite = maskSprite;
            border.color = MinimapConfig.BorderColor.Value;
            border.enabled = borderWidth > 0;

            maskImage.sprite = maskSprite;
            maskImage.color = MinimapConfig.BackgroundColor.Value;
            // The inset equals the border width, which is what exposes the border ring.
            Stretch(maskRect, borderWidth);

            terrainImage.texture = terrain;
            terrainImage.color = MinimapConfig.TerrainTint.Value;
            // Unity's object-to-bool conversion hides the raw image when there is no terrain
            // texture.
            terrainImage.enabled = terrain;

            circular = shape == MapShape.Circle;
            // Example: size 200 and border 4 give a radius of 96 pixels from the center to the
            // inner edge.
            radius = size * 0.5f - borderWidth;
            // Continuing the example, a zoom of 60 m gives 1.6 pixels per meter; the Max keeps a
            // zero or negative zoom from dividing by zero.
            pixelsPerMeter = radius / Mathf.Max(1f, worldRadius);

            float rotDegrees = MinimapConfig.RotateWithCamera.Value ? yaw : 0f;
            float rot = rotDegrees * Mathf.Deg2Rad;
            rotSin = Mathf.Sin(rot);
            rotCos = Mathf.Cos(rot);

            // Resetting the counts makes Rent hand out pooled icons from index 0 again on this
            // frame.
            foreach (var layer in layers)
                layer.Used = 0;

            float iconScale = MinimapConfig.IconScale.Value;
            float heightThreshold = MinimapConfig.HeightThreshold.Value;
            bool hideUsed = MinimapConfig.HideUsed.Value;

            for (int i = 0; i < objects.Count; i++)
            {
                var obj = objects[i];
                // Skips objects whose GameObject is destroyed or currently inactive.
                if (!obj.GameObject || !obj.GameObject.activeInHierarchy) continue;
                var cfg = MinimapConfig.Get(obj.Category);
                if (!cfg.Enabled.Value) continue;
                bool used = obj.IsUsed;
                if (used && hideUsed) continue;
                Color color = obj.ColorOverride ?? cfg.Color.Value;
                // Used objects stay visible at 35% of their alpha unless HideUsed removes them.
                if (used) color.a *= 0.35f;
                PlaceIcon(obj.Category, cfg, obj.Transform.position, center, color, iconScale, heightThreshold);
            }

            // Players, allies and monsters aren't tracked objects, so they're iterated
            // separately.
            DrawBodies(center, localBody, iconScale, heightThreshold, rotDegrees);

            // Deactivates icons left over from a busier previous frame; they stay in the pool for
            // reuse.
            foreach (var layer in layers)
                for (int i = layer.Used; i < layer.Pool.Count; i++)
                    if (layer.Pool[i].GameObject.activeSelf) layer.Pool[i].GameObject.SetActive(false);

            float arrowSize = MinimapConfig.PlayerArrowSize.Value * iconScale;
            playerArrow.sizeDelta = new Vector2(arrowSize, arrowSize);
            // The local player is always drawn at the map center, because the map is centered on
            // the given center point.
            playerArrow.anchoredPosition = Vector2.zero;
            playerArrowImage.color = MinimapConfig.PlayerArrowColor.Value;
            // The arrow shows the local body's heading relative to the map's rotation.
            float facingYaw = localBody ? FacingYaw(localBody) : yaw;
            // Example with rotation off: rotDegrees 0 and facing +x (90) give -90, a clockwise UI
            // turn that points the arrow right, matching +x on the map.
            playerArrow.localEulerAngles = new Vector3(0, 0, rotDegrees - facingYaw);

            bool showNorth = MinimapConfig.ShowNorth.Value;
            northRect.gameObject.SetActive(showNorth);
            if (showNorth)
            {
                // North is the world's +z direction.
                Vector2 dir = new Vector2(-rotSin, rotCos);
                // Pulls the label 2 pixels in from the edge.
                float labelRadius = radius - 2;
                // For square maps, dividing by the larger component pushes the label onto the
                // square's edge; at 45 degrees, (-0.707, 0.707) becomes (-1, 1), a corner.
                if (!circular) dir /= Mathf.Max(Mathf.Abs(dir.x), Mathf.Abs(dir.y));
                northRect.anchoredPosition = dir * labelRadius;
            }
        }

        /// <summary>
        /// Draws every other live character body as a Player, Ally, Enemy or Boss icon, classed by
        /// team relative to the local body.
        /// </summary>
        private void DrawBodies(Vector3 center, CharacterBody localBody, float iconScale, float heightThreshold, float rotDegrees)
        {
            // Without a local body, the Player team counts as the local team.
            TeamIndex localTeam = localBody && localBody.teamComponent ? localBody.teamComponent.teamIndex : TeamIndex.Player;
            var bodies = CharacterBody.readOnlyInstancesList;
            for (int i = 0; i < bodies.Count; i++)
            {
                var body = bodies[i];
                // The local body is skipped because the center arrow already represents it.
                if (!body || body == localBody) continue;
                // Bodies without a health component are drawn; only those reported dead are
                // skipped.
                if (body.healthComponent && !body.healthComponent.alive) continue;

                TeamIndex team = body.teamComponent ? body.teamComponent.teamIndex : TeamIndex.None;
                Category category;
                // Player-controlled bodies on another team are drawn as enemies, not players.
                if (body.isPlayerControlled)
                    category = team == localTeam ? Category.Player : Category.Enemy;
                else if (team == localTeam) category = Category.Ally;
                else if (team == TeamIndex.Neutral || team == TeamIndex.None) continue; // neutral creatures aren't drawn
                else category = body.isBoss ? Category.Boss : Category.Enemy;

                var cfg = MinimapConfig.Get(category);
                if (!cfg.Enabled.Value) continue;
                // Players are rotated to their heading; all other categories stay upright.
                float? rotation = category == Category.Player ? rotDegrees - FacingYaw(body) : null;
                PlaceIcon(category, cfg, body.corePosition, center, cfg.Color.Value, iconScale, heightThreshold, rotation);
            }
        }

        /// <summary>
        /// Converts one world position into a rented icon, or places nothing when the position is
        /// off-map and ClampToEdge is off.
        /// </summary>
        private void PlaceIcon(Category category, CategoryConfig cfg, Vector3 world, Vector3 center, Color color, float iconScale, float heightThreshold, float? rotation = null)
        {
            // Use the game's own icon when that style is chosen and one exists; otherwise
            // fall back to the configured shape.
            Sprite sprite = MinimapConfig.IconStyle.Value == IconStyle.Game ? GameIcons.Get(category) : null;
            bool usesGameIcon = sprite;
            // Example: category size 12, game-icon bonus 4 and icon scale 1.5 give a 24-pixel
            // icon; without a game icon it would be 18.
            float size = (cfg.Size.Value + (usesGameIcon ? MinimapConfig.GameIconSizeBonus.Value : 0f)) * iconScale;
            if (!usesGameIcon) sprite = IconSprites.Icon(cfg.Shape.Value);

            // World offset relative to the view center, flipped onto screen space:
            // +z is up the map, +x is to the right.
            Vector3 offset = world - center;
            Vector2 pos = Project(offset);

            // Subtracting half the icon size keeps the whole icon inside the map. With radius 96
            // and size 24 the edge is 84.
            float edge = radius - size * 0.5f;
            // The circle test compares squared lengths to avoid a square root; the square test
            // checks each axis separately.
            if (circular ? pos.sqrMagnitude > edge * edge : Mathf.Abs(pos.x) > edge || Mathf.Abs(pos.y) > edge)
            {
                if (!cfg.ClampToEdge.Value) return;
                // Square clamp example: pos (168, 42) divided by 168 becomes (1, 0.25), then times
                // 84 gives (84, 21).
                pos = circular ? pos.normalized * edge : pos / Mathf.Max(Mathf.Abs(pos.x), Mathf.Abs(pos.y)) * edge;
            }

            Icon icon = Rent(category);
            icon.Rect.anchoredPosition = pos;
            icon.Rect.sizeDelta = new Vector2(size, size);
            icon.Rect.localEulerAngles = new Vector3(0, 0, rotation ?? 0);
            icon.Image.sprite = sprite;
            icon.Image.color = color;

            // Height arrow, pointing up or down when the target is well above or below.
            float dy = world.y - center.y;
            // A threshold of zero or less turns height arrows off entirely.
            bool showArrow = heightThreshold > 0 && Mathf.Abs(dy) > heightThreshold;
            if (icon.HeightRect.gameObject.activeSelf != showArrow) icon.HeightRect.gameObject.SetActive(showArrow);
            if (showArrow)
            {
                float a = Mathf.Max(6f, size * 0.6f);
                icon.HeightRect.sizeDelta = new Vector2(a, a);
                // Sits at the icon's top-right corner, since the parent pivot is centered.
                icon.HeightRect.anchoredPosition = new Vector2(size * 0.5f, size * 0.5f);
                // Subtracts the icon's own rotation so the height arrow still points screen-up or
                // screen-down on rotated player icons.
                icon.HeightRect.localEulerAngles = new Vector3(0, 0, (dy > 0 ? 0 : 180f) - (rotation ?? 0));
                // Copies the icon's alpha so faded used objects also get a faded height arrow.
                icon.HeightImage.color = new Color(1, 1, 1, color.a);
            }
        }

        /// <summary>
        /// Applies a 2D rotation by the current map angle to the x-z offset, then scales meters to
        /// pixels. Example at 90 degrees: an offset of 10 m along +z maps to (-10, 0) before
        /// scaling, which puts it left of center.
        /// </summary>
        private Vector2 Project(Vector3 offset)
        {
            // Rotation about the Z axis of the map plane, which RectTransform expects as
            // counter-clockwise-positive.
            float x = offset.x * rotCos - offset.z * rotSin;
            float y = offset.x * rotSin + offset.z * rotCos;
            return new Vector2(x, y) * pixelsPerMeter;
        }

        /// <summary>
        /// Returns the next free pooled icon of the category, creating one only when the pool is
        /// exhausted, and counts it as used for this frame.
        /// </summary>
        private Icon Rent(Category category)
        {
            var layer = layers[(int)category];
            Icon icon;
            if (layer.Used < layer.Pool.Count)
            {
                icon = layer.Pool[layer.Used];
            }
            else
            {
                var rect = NewRect("Icon", layer.Container);
                var image = rect.gameObject.AddComponent<Image>();
                image.raycastTarget = false;
                image.preserveAspect = true;

                var heightRect = NewRect("Height", rect);
                var heightImage = heightRect.gameObject.AddComponent<Image>();
                heightImage.sprite = IconSprites.Arrow();
                heightImage.raycastTarget = false;
                // The height arrow starts hidden; PlaceIcon turns it on only when needed.
                heightRect.gameObject.SetActive(false);

                icon = new Icon { GameObject = rect.gameObject, Rect = rect, Image = image, HeightRect = heightRect, HeightImage = heightImage };
                layer.Pool.Add(icon);
            }

            layer.Used++;
            // Reactivates an icon that an earlier frame's cleanup turned off.
            if (!icon.GameObject.activeSelf) icon.GameObject.SetActive(true);
            return icon;
        }

        // ---------------------------------------------------------------- layout

        private void LayoutRoot(float size, bool expanded)
        {
            // Anchor and pivot are set to the same point, so the offsets measure inward from that
            // corner of the parent; the expanded view is centered with no offset.
            Vector2 anchor;
            Vector2 position;
            if (expanded)
            {
                anchor = new Vector2(0.5f, 0.5f);
                position = Vector2.zero;
            }
            else
            {
                float ox = MinimapConfig.OffsetX.Value, oy = MinimapConfig.OffsetY.Value;
                switch (MinimapConfig.Anchor.Value)
                {
                    // Offsets are negated on the right and top sides so positive values always
                    // move the map inward.
                    case MapAnchor.TopRight: anchor = new Vector2(1, 1); position = new Vector2(-ox, -oy); break;
                    case MapAnchor.BottomLeft: anchor = new Vector2(0, 0); position = new Vector2(ox, oy); break;
                    case MapAnchor.BottomRight: anchor = new Vector2(1, 0); position = new Vector2(-ox, oy); break;
                    // Any other anchor value puts the map in the top-left corner.
                    default: anchor = new Vector2(0, 1); position = new Vector2(ox, -oy); break;
                }
            }

            Root.anchorMin = Root.anchorMax = Root.pivot = anchor;
            Root.anchoredPosition = position;
            Root.sizeDelta = new Vector2(size, size);

            int sibling = Root.GetSiblingIndex();
            // Moving the root to last sibling draws it over the parent's other children; the check
            // avoids reordering on every frame.
            if (sibling != Root.parent.childCount - 1) Root.SetAsLastSibling();
        }

        /// <summary>Heading in degrees: 0 faces +z, 90 faces +x.</summary>
        private static float FacingYaw(CharacterBody body)
        {
            // Uses the movement direction component if present, then the aim direction, then the
            // transform's forward.
            Vector3 direction;
            if (body.characterDirection) direction = body.characterDirection.forward;
            else if (body.inputBank) direction = body.inputBank.aimDirection;
            else direction = body.transform.forward;
            // Atan2 returns a value between -180 and 180 degrees.
            return Mathf.Atan2(direction.x, direction.z) * Mathf.Rad2Deg;
        }

        private static RectTransform NewRect(string name, Transform parent)
        {
            var go = new GameObject(name, typeof(RectTransform));
            // Inherits the parent's layer, so the minimap renders on the same layer as its parent.
            go.layer = parent ? parent.gameObject.layer : 5; // UI layer
            var rect = (RectTransform)go.transform;
            // Passing false keeps the local transform values instead of preserving the world
            // position.
            rect.SetParent(parent, false);
            // Centered anchors and pivot make anchoredPosition measure from the parent's center,
            // which is how Project's coordinates are applied.
            rect.pivot = rect.anchorMin = rect.anchorMax = new Vector2(0.5f, 0.5f);
            return rect;
        }

        private static void Stretch(RectTransform rect, float inset)
        {
            rect.anchorMin = Vector2.zero;
            rect.anchorMax = Vector2.one;
            rect.pivot = new Vector2(0.5f, 0.5f);
            // Fills the parent minus inset pixels on every side; an inset of 0 fills it
            // completely.
            rect.offsetMin = new Vector2(inset, inset);
            rect.offsetMax = new Vector2(-inset, -inset);
        }

        /// <summary>
        /// One pooled map marker: its main image plus a child arrow that shows height difference.
        /// </summary>
        private sealed class Icon
        {
            public GameObject GameObject;
            public RectTransform Rect;
            public Image Image;
            public RectTransform HeightRect;
            public Image HeightImage;
        }

        /// <summary>
        /// Pool entries below Used were rented on this frame; the entries from Used onward are
        /// spare.
        /// </summary>
        private sealed class IconLayer
        {
            public RectTransform Container;
            public readonly List<Icon> Pool = new List<Icon>();
            public int Used;
        }
    }
}
