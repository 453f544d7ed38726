/*
 * Controls device vibration, switched on or off by a PlayerPrefs setting that defaults to on. The
 * duration and pattern overloads call the Android Vibrator service through JNI. HasVibrator and
 * Cancel ignore the setting.
 */
using UnityEngine;

public static class VibrationUtility
{
    private static bool? m_isEnabled;
    public static bool Enabled
    {
        get
        {
            if (!m_isEnabled.HasValue)
                m_isEnabled = PlayerPrefsUtility.Get<bool>("Vibration_Enabled", true);
            return m_isEnabled.Value;
        }
        set
        {
            PlayerPrefsUtility.Set("Vibration_Enabled", value);
            m_isEnabled = value;
        }
    }

    /// <summary>
    /// These static initializers look up the current activity and its vibrator service through JNI,
    /// and any first use of the class, even reading Enabled, runs them.
    /// </summary>
    public static AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
    public static AndroidJavaObject currentActivity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
    public static AndroidJavaObject vibrator = currentActivity.Call<AndroidJavaObject>("getSystemService", "vibrator");

    public static void Vibrate()
    {
        if (Enabled)
        {
            Handheld.Vibrate();
        }
    }

    public static void Vibrate(long milliseconds)
    {
        if (Enabled)
        {
            vibrator.Call("vibrate", milliseconds);
        }
    }

    /// <summary>
    /// Forwards to Android's pattern vibrate, where repeat is the index to loop from and -1 plays
    /// the pattern once.
    /// </summary>
    public static void Vibrate(long[] pattern, int repeat)
    {
        if (Enabled)
        {
            vibrator.Call("vibrate", pattern, repeat);
        }
    }

    public static bool HasVibrator()
    {
        return vibrator.Call<bool>("hasVibrator");
    }

    public static void Cancel()
    {
        vibrator.Call("cancel");
    }
}
