/// <summary>
/// Kinds of things the player can own and be given.
/// </summary>
public enum ValuableType
{
    Diamond,
    Gold,
    GoldKey,
    SpecialItem,
    MonsterBoxSlot,
    Monster
}
