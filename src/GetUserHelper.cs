using System;
using UnityEngine;
using obsaren.API;
using welvalin.util;

/// <summary>
/// Asks the server for the user and hands it back parsed; a failed request or reply calls onError.
/// </summary>
public class GetUserHelper : Singleton<GetUserHelper>
{
    public void GetUser(Action<UserDataPersistence> onUser, Action onError = null)
    {
        BackEndManager.Instance.GetUser((response) =>
        {
            UserDataPersistence user = null;
            try
            {
                user = JsonUtility.FromJson<UserDataPersistence>(response);
            }
            catch (Exception)
            {
                Debug.LogError("error parsing USER json");
            }

            if (user != null && user.success == 1)
                onUser(user);
            else if (onError != null)
                onError();
        }, (noInternet) =>
        {
            if (onError != null)
                onError();
        });
    }
}
