/// <summary>
/// Eleven item kinds with no explicit values, so collectable is 0 and egg is 10.
/// </summary>
public enum ItemType
{
    collectable,
    ring,
    potion,
    portal,
    land,
    chest,
    currency,
    energy,
    missionitem,
    element,
    egg
}
