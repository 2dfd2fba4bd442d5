/// <summary>
/// Which transform parts get serialized: position, rotation, scale, a pair of them, or all.
/// </summary>
public enum OnSerializeTransform
{
    OnlyPosition,
    OnlyRotation,
    OnlyScale,
    PositionAndRotation,
    All
}
