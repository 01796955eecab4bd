using BepInEx;
using RoR2;
using UnityEngine;

namespace Cartographer;

internal enum SourceKind
{
    Teleporter,
    Purchase,
    Picker,
    Barrel,
    Pickup,
    Generic,
}
