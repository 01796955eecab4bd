/*
 * Declares the minimap's icon and layout enums, plus a table of default icon settings for each
 * category. CategoryDefaults.For maps a Category to a description, an RGB colour, a shape, a size
 * and two flags. Only five categories turn on edge clamping: Teleporter, Portal, LegendaryChest,
 * Boss and Player. No entry disables itself, so every category starts enabled.
 */
using UnityEngine;

namespace Cartographer;

/// <summary>
/// Seven shapes. Each CategoryDefaults entry picks one, and the fallback arm in For uses Circle.
/// </summary>
public enum IconShape
{
    Circle,
    Square,
    Diamond,
    Triangle,
    Ring,
    Star,
    Cross,
}

/// <summary>
/// Two styles. Nothing in this file chooses between them.
/// </summary>
public enum IconStyle
{
    Game,
    Shapes,
}

/// <summary>
/// An immutable bundle of per-category values. Every field is readonly and is set once by the
/// constructor.
/// </summary>
internal readonly struct CategoryDefaults
{
    public readonly string Description;
    public readonly Color Color;
    public readonly IconShape Shape;
    /// <summary>
    /// Sizes in the table range from 6 (Enemy, Ally) to 24 (Teleporter).
    /// </summary>
    public readonly float Size;
    /// <summary>
    /// True for five categories and left at its false default for the rest.
    /// </summary>
    public readonly bool ClampToEdge;
    /// <summary>
    /// Defaults to true, and no entry in For overrides it.
    /// </summary>
    public readonly bool Enabled;

    public CategoryDefaults(string description, Color color, IconShape shape, float size, bool clampToEdge = false, bool enabled = true)
    {
        Description = description;
        Color = color;
        Shape = shape;
        Size = size;
        ClampToEdge = clampToEdge;
        Enabled = enabled;
    }

    /// <summary>
    /// Every named Category member has its own arm. The discard arm is therefore reached only for a
    /// value cast from an integer outside 0..22, and it yields an empty description and a white
    /// circle of size 8. Unity's three-argument Color constructor leaves alpha at 1, so every
    /// colour here is opaque.
    /// </summary>
    public static CategoryDefaults For(Category category) => category switch
    {
        Category.Teleporter => new CategoryDefaults("The stage teleporter (and primordial teleporter).", new Color(1f, 0.3f, 0.3f), IconShape.Star, 24f, true),
        Category.Portal => new CategoryDefaults("Bazaar, gold, celestial, void and other portals.", new Color(0.45f, 0.85f, 1f), IconShape.Ring, 18f, true),
        Category.SmallChest => new CategoryDefaults("Small chests, cloaked chests, adaptive chests and rusty lockboxes.", new Color(0.95f, 0.95f, 0.95f), IconShape.Square, 10f),
        Category.LargeChest => new CategoryDefaults("Large chests.", new Color(0.47f, 0.89f, 0.29f), IconShape.Square, 13f),
        Category.LegendaryChest => new CategoryDefaults("Legendary chests.", new Color(0.9f, 0.2f, 0.2f), IconShape.Square, 16f, true),
        Category.CategoryChest => new CategoryDefaults("Damage / healing / utility chests.", new Color(1f, 0.75f, 0.4f), IconShape.Square, 11f),
        Category.LunarPod => new CategoryDefaults("Lunar pods.", new Color(0.37f, 0.62f, 1f), IconShape.Diamond, 12f),
        Category.EquipmentBarrel => new CategoryDefaults("Equipment barrels.", new Color(1f, 0.55f, 0.1f), IconShape.Square, 11f),
        Category.VoidChest => new CategoryDefaults("Void cradles and void potentials.", new Color(0.85f, 0.35f, 0.95f), IconShape.Diamond, 12f),
        Category.Shop => new CategoryDefaults("Multishop terminals and lunar buds.", new Color(0.3f, 0.85f, 0.85f), IconShape.Square, 10f),
        Category.Printer => new CategoryDefaults("3D printers.", new Color(1f, 0.85f, 0.3f), IconShape.Diamond, 12f),
        Category.Scrapper => new CategoryDefaults("Scrappers.", new Color(0.75f, 0.75f, 0.75f), IconShape.Cross, 12f),
        Category.Cauldron => new CategoryDefaults("Lunar cauldrons (Bazaar).", new Color(0.45f, 0.55f, 1f), IconShape.Ring, 12f),
        Category.Shrine => new CategoryDefaults("All shrines (chance, blood, combat, mountain, order, woods, cleansing pools...).", new Color(0.55f, 0.9f, 1f), IconShape.Triangle, 12f),
        Category.NewtAltar => new CategoryDefaults("Newt altars (blue orb portal statues).", new Color(0.4f, 0.75f, 1f), IconShape.Diamond, 12f),
        Category.Drone => new CategoryDefaults("Purchasable drones and turrets.", new Color(0.75f, 0.85f, 0.95f), IconShape.Triangle, 10f),
        Category.Barrel => new CategoryDefaults("Money barrels.", new Color(0.85f, 0.7f, 0.4f), IconShape.Circle, 7f),
        Category.Item => new CategoryDefaults("Items and equipment lying on the ground, command essences.", Color.white, IconShape.Circle, 8f),
        Category.Other => new CategoryDefaults("Any other interactable that doesn't fit a category above.", new Color(0.7f, 0.7f, 0.7f), IconShape.Circle, 7f),
        Category.Enemy => new CategoryDefaults("Enemies.", new Color(1f, 0.2f, 0.2f), IconShape.Circle, 6f),
        Category.Boss => new CategoryDefaults("Bosses (teleporter bosses, elite champions...).", new Color(1f, 0.4f, 0f), IconShape.Diamond, 14f, true),
        Category.Ally => new CategoryDefaults("Your minions, drones and other allied NPCs.", new Color(0.4f, 1f, 0.4f), IconShape.Circle, 6f),
        Category.Player => new CategoryDefaults("Other players on your team.", new Color(0.3f, 0.7f, 1f), IconShape.Triangle, 12f, true),
        _ => new CategoryDefaults("", Color.white, IconShape.Circle, 8f),
    };
}

/// <summary>
/// Members take implicit values 0 to 22 in declared order. Inserting or reordering a member shifts
/// the value of every member after it.
/// </summary>
public enum Category
{
    Teleporter,
    Portal,
    SmallChest,
    LargeChest,
    LegendaryChest,
    CategoryChest,
    LunarPod,
    EquipmentBarrel,
    VoidChest,
    Shop,
    Printer,
    Scrapper,
    Cauldron,
    Shrine,
    NewtAltar,
    Drone,
    Barrel,
    Item,
    Other,
    Enemy,
    Boss,
    Ally,
    Player,
}

public enum MapShape
{
    Circle,
    Square,
}

public enum MapAnchor
{
    TopLeft,
    TopRight,
    BottomLeft,
    BottomRight,
}
