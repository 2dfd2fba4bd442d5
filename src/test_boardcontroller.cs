/*
 * Declares an empty singleton subclass that adds no members or behaviour.
 */
#region

using welvalin.util;

#endregion

public class test_boardcontroller : Singleton<test_boardcontroller>
{
}
