/// <summary>
/// Which rigidbody values get serialized: velocity, angular velocity, or both.
/// </summary>
public enum OnSerializeRigidBody
{
    OnlyVelocity,
    OnlyAngularVelocity,
    All,
}
