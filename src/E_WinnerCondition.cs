/// <summary>
/// Match outcome; NONE comes last, so an unset value reads as USERWON.
/// </summary>
public enum E_WinnerCondition 
{
    USERWON,
    RIVALWON,
    TIE,
    NONE
}
