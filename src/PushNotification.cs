/*
 * Bridges push-notification activation to a native plugin whose three extern functions are bound
 * from AndroidSystemPlugin. In Start, PushNotificationManager tells the plugin its GameObject
 * name. activation stores the caller's callback and starts activation, and the callback runs when
 * the plugin delivers a device token to onActivate.
 */
using System;
using System.Runtime.InteropServices;
using UnityEngine;

public class AbstractPushNotificationRegister
{
    private const string DLL_NAME = "AndroidSystemPlugin";
    [DllImport(DLL_NAME)]
    public static extern void activatePushNotification(string projectNumber);

    [DllImport(DLL_NAME)]
    public static extern bool isActivePushNotification();

    [DllImport(DLL_NAME)]
    public static extern void setPushNotificationGameObjectName(string name);
}

/// <summary>
/// Inherits the extern bindings unchanged; the manager calls them through this type.
/// </summary>
public class PushNotificationRegister : AbstractPushNotificationRegister
{ }

/// <summary>
/// プッシュ通知管理クラス.
/// </summary>
public class PushNotificationManager : SingletonBaseWithGameObject<PushNotificationManager>
{
    private Action<string> _activatedCallback;

    public void activation(Action<string> onFinished)
    {
        // The device token comes back through the plug-in's message to onActivate.
        _activatedCallback = onFinished;
        // Only the callback from the latest activation is kept, and the token arrives later rather
        // than being returned here.
        PushNotificationRegister.activatePushNotification("YOUR_PUSH_PROJECT_NUMBER");
    }

    /// <summary>
    /// プッシュ通知を受信できる状態かどうか.
    /// </summary>
    /// <returns></returns>
    public bool isActive()
    {
        return PushNotificationRegister.isActivePushNotification();
    }

    private void Start()
    {
        PushNotificationRegister.setPushNotificationGameObjectName(name);
    }

    private void onActivate(string devToken)
    {
        // A null or empty token and a missing callback are both ignored. The callback is not
        // cleared after use, so a later token calls it again.
        if (string.IsNullOrEmpty(devToken))
        {
            return;
        }

        if (_activatedCallback == null)
        {
            return;
        }

        _activatedCallback(devToken);
    }
}
