/*
 * Joins a base URL with path parts, trimming slashes so each join has exactly one. A blank base
 * throws, while a blank part or an empty part list returns the base as given.
 */
using System;
using System.Linq;

public static class UrlCombine
{
    public static string Combine(string baseUrl, string relativeUrl)
    {
        if (string.IsNullOrWhiteSpace(baseUrl))
        {
            throw new ArgumentNullException("baseUrl");
        }

        if (string.IsNullOrWhiteSpace(relativeUrl))
        {
            return baseUrl;
        }

        baseUrl = baseUrl.TrimEnd('/');
        relativeUrl = relativeUrl.TrimStart('/');

        return baseUrl + "/" + relativeUrl;
    }

    public static string Combine(string baseUrl, params string[] relativePaths)
    {
        if (string.IsNullOrWhiteSpace(baseUrl))
        {
            throw new ArgumentNullException("baseUrl");
        }

        if (relativePaths.Length == 0)
        {
            return baseUrl;
        }

        // Joins one part per call: Combine("a/", "/b", "c") gives "a/b", then "a/b/c".
        return Combine(Combine(baseUrl, relativePaths[0]), relativePaths.Skip(1).ToArray());
    }
}
