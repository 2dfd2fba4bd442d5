/// <summary>
/// Side choices, including BOTH and the ALL_ variants, with NONE as the zero default.
/// </summary>
public enum E_Side { NONE, LEFT, RIGHT, BOTH, ALL_LEFT, ALL_RIGHT}
