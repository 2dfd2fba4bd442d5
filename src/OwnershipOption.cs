/// <summary>
/// How ownership of a networked object can change: fixed, by takeover, or by request.
/// </summary>
public enum OwnershipOption
{
    Fixed,
    Takeover,
    Request
}
