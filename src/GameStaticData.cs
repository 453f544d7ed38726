/*
 * Keeps values by string key in memory for the life of the process; nothing is persisted.
 */
using System.Collections.Generic;

public static class GameStaticData
{
    private static Dictionary<string, object> m_staticCache;
    private static Dictionary<string, object> StaticCache => m_staticCache ?? (m_staticCache = new Dictionary<string, object>());

    public static T Get<T>(string key, T defaultValue = default(T))
    {
        // A missing key, a null entry or a value of another type all yield defaultValue, since is
        // T fails for each.
        return StaticCache.ContainsKey(key) && StaticCache[key] is T ?
            (T)StaticCache[key] :
            defaultValue;
    }

    public static void Set<T>(string key, T value)
    {
        if (StaticCache.ContainsKey(key))
            StaticCache[key] = value;
        else
            StaticCache.Add(key, value);
    }
}
