/// <summary>
/// Selects in which hashtables properties belong, used with propertyKey as a filter. Flags are combined using a bitwise-OR (example: PropertyTypeFlag.Game | PropertyTypeFlag.Actor).
/// </summary>
[System.Flags]
public enum PropertyTypeFlag : byte
{
    None = 0x00,
    
    Game = 0x01,
    
    Actor = 0x02,
    
    /// <summary>
    /// Equals 0x03, the bitwise OR of Game 0x01 and Actor 0x02.
    /// </summary>
    GameAndActor = Game | Actor
}
