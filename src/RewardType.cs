/// <summary>
/// Reward kinds are cards, gold or packs; None comes last, so zero means Cards.
/// </summary>
public enum RewardType
{
    Cards,
    Gold,
    Packs,
    None
}
