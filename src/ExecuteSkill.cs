/// <summary>
/// A callback type that receives the BaseSkill to run and returns nothing.
/// </summary>
public delegate void ExecuteSkill(BaseSkill skill);
