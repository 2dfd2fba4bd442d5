/*
 * Keeps a process-wide map of boolean flags keyed by E_GlobalsToCheck: AddValue inserts or
 * overwrites, CleanValues empties it, and CheckForValue returns false for any flag never set, so
 * unset and false read the same.
 */
using System.Collections.Generic;

public static class Globals
{
    private static Dictionary<E_GlobalsToCheck, bool> values = new Dictionary<E_GlobalsToCheck, bool>();

    public static void AddValue(E_GlobalsToCheck global, bool value)
    {
        if (values.ContainsKey(global))
        {
            values[global] = value;
        }
        else
        {
            values.Add(global, value);
        }
    }

    public static void CleanValues()
    {
        values.Clear();
    }

    public static bool CheckForValue(E_GlobalsToCheck value)
    {
        if(values.ContainsKey(value) )
        {
            return values[value];
        }

        return false;
    }
}
