/// <summary>
/// Board rows run from the local hand to the rival hand, plus HERO, and NONE is zero.
/// </summary>
public enum E_Row { NONE, LOCAL_HAND, LOCAL_FIELD, RIVAL_FIELD, RIVAL_HAND, HERO }
