/// <summary>
/// Two card kinds, and Player is the zero default.
/// </summary>
public enum CardType
{
    Player,
    Magic
}
