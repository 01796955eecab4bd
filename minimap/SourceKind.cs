/*
 * Enumerates six source kinds, valued 0 to 5 in declared order.
 */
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
