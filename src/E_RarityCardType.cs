/// <summary>
/// Card rarity tiers rise from COMMON to LEGENDARY, with NONE as the zero default.
/// </summary>
public enum E_RarityCardType
{
    NONE,
    COMMON,
    RARE,
    EPIC,
    LEGENDARY
}
