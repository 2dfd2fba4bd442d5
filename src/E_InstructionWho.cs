/// <summary>
/// Which online player an instruction is for; ON_CLIENT is player 1, who takes the first turn.
/// </summary>
public enum E_InstructionWho
{
    NONE,
    ON_CLIENT
}
