/// <summary>
/// Three authentication mode choices, and Auth is the zero default.
/// </summary>
public enum AuthModeOption
{
    Auth,
    AuthOnce,
    AuthOnceWss
}
