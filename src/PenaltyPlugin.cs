/*
 * Forwards game UI events to a native Android plugin. Each method returns at once in the DEV
 * environment. On Android, each method fetches the current activity from UnityPlayer, builds a
 * PenaltyPlugin Java object with it and calls one method on that object. The using blocks release
 * the Java references after the call, so each event creates a new plugin object.
 */
using UnityEngine;

public class PenaltyPlugin {

    public static void didSelectBuyButton() {
        // DEV skips the native call, so these events have no effect there.
        if (App.ENV == App.Environment.DEV) {
            return;
        }

        if (Application.platform == RuntimePlatform.IPhonePlayer) {
        }
        else
        if (Application.platform == RuntimePlatform.Android) {
        // The activity goes to the Java object's constructor; the class and method names are
        // looked up by string and must match the Android library.
        using(AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
        using(AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity"))
        using(AndroidJavaObject pluginClass = new AndroidJavaObject("com.unity.plugins.PenaltyPlugin", jo))
        {
            pluginClass.Call("_didSelectBuyButton");
        }
        }
    }

    public static void didSelectBackButton() {
        if (App.ENV == App.Environment.DEV) {
            return;
        }

        if (Application.platform == RuntimePlatform.IPhonePlayer) {
        }
        else
        if (Application.platform == RuntimePlatform.Android) {
        using(AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
        using(AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity"))
        using(AndroidJavaObject pluginClass = new AndroidJavaObject("com.unity.plugins.PenaltyPlugin", jo))
        {
            pluginClass.Call("_didSelectBackButton");
        }
        }
    }

    public static void didSelectMuteButton(int state) {
        if (App.ENV == App.Environment.DEV) {
            return;
        }

        if (Application.platform == RuntimePlatform.IPhonePlayer) {
        }
        else
        if (Application.platform == RuntimePlatform.Android) {
        using(AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
        using(AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity"))
        using(AndroidJavaObject pluginClass = new AndroidJavaObject("com.unity.plugins.PenaltyPlugin", jo))
        {
            // The int state is passed unchanged as the method's only argument.
            pluginClass.Call("_didSelectMuteButton", state);
        }
        }
    }

    public static void didStart() {
        if (App.ENV == App.Environment.DEV) {
            return;
        }

        if (Application.platform == RuntimePlatform.IPhonePlayer) {
        }
        else
        if (Application.platform == RuntimePlatform.Android) {
        using(AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
        using(AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity"))
        using(AndroidJavaObject pluginClass = new AndroidJavaObject("com.unity.plugins.PenaltyPlugin", jo))
        {
            pluginClass.Call("_didStart");
        }
        }
    }
}
