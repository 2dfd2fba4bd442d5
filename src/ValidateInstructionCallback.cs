/// <summary>
/// A predicate that takes an Instruction and returns a bool validating it.
/// </summary>
public delegate bool ValidateInstructionCallback(obsaren.game.Instruction instruction);
