/// <summary>
/// Unit attribute kinds, where NONE is the zero default and means no attribute.
/// </summary>
public enum E_AttributeType
{
    NONE,
    TAUNT,
    DIVINE_SHIELD,
    STEALTH,
    FREEZE,
    SILENCE,
    ANCHOR
}
