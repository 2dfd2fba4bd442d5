/// <summary>
/// Three collection states: Collection is the zero default, and the others are inside a deck or
/// creating a card.
/// </summary>
public enum CollectionState
{
    Collection,
    insideDeck,
    creatingCard
}
