/// <summary>
/// Lets an object report whether it can currently be targeted.
/// </summary>
public interface ITargeteable
{
    bool IsTargeteable();
}
