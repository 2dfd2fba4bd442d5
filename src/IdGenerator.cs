/// <summary>
/// Ids unique for the whole run: instructions, skills and cards.
/// </summary>
public static class IdGenerator
{
    private static int lastId;

    public static int GetNewId()
    {
        return System.Threading.Interlocked.Increment(ref lastId);
    }
}
