/// <summary>
/// Connection lifecycle states, with Disconnected as the zero default before any connect.
/// </summary>
public enum ConnectionState
{
    Disconnected,
    Connecting,
    Connected,
    Disconnecting,
    InitializingApplication
}
