/// <summary>
/// Two hooks that an implementer receives at the start and end of a turn.
/// </summary>
public interface ITurn
{
    void TurnBegin();
    void TurnEnd();
}
