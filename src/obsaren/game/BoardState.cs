/*
 * Declares BoardState, an empty class with only a parameterless constructor.
 */
namespace obsaren.game
{
    public class BoardState
    {
        public BoardState() { }
    }
}
