using System.Collections.Generic;

/// <summary>
/// The cookies of the web page the player runs in. The page is the host's part: it, or a test,
/// fills this jar through SetCookie before the scripts read it.
/// </summary>
public static class HttpCookie
{
    private static readonly Dictionary<string, string> jar = new Dictionary<string, string>();

    /// <summary>
    /// The cookie's value, or "" when it is not set.
    /// </summary>
    public static string GetCookie(string name)
    {
        return jar.TryGetValue(name, out string value) ? value : "";
    }

    public static void SetCookie(string name, string value)
    {
        jar[name] = value;
    }

    public static void RemoveCookie(string name)
    {
        jar.Remove(name);
    }

    /// <summary>
    /// Removes the cookie set on the site's root path; the jar keeps one path, so it is the same
    /// cookie.
    /// </summary>
    public static void RemoveRootCookie(string name)
    {
        jar.Remove(name);
    }
}
