#pragma warning disable 1591

/// <summary>
/// Values are pinned, so NotDetermined stays 0, the default for an unset field.
/// </summary>
public enum OSNotificationPermission
{
    /// User has not yet made a choice with regards to this application
    NotDetermined = 0,
  
    Authorized = 1,
  
    Denied = 2
}
