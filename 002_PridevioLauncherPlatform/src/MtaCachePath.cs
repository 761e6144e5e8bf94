/*
 * Derives the folder that holds MTA deathmatch resources, either from an install root or from a
 * configured path, and returns null when a configured path cannot be used.
 */
using System;
using System.IO;

namespace Pridevio.Launcher.Platform;

public static class MtaCachePath
{
    public static string ForInstall(string mtaRoot) =>
        Path.Combine(Path.GetFullPath(mtaRoot), "mods", "deathmatch", "resources");

    public static string? Resolve(string configured)
    {
        if (string.IsNullOrWhiteSpace(configured) || !Path.IsPathFullyQualified(configured)) return null;
        try
        {
            var full = Path.TrimEndingDirectorySeparator(Path.GetFullPath(configured));
            // A path that already ends in resources, in any case, is kept after trimming the
            // trailing separator. Otherwise resources is appended, so C:\Cache gives
            // C:\Cache\resources.
            return string.Equals(Path.GetFileName(full), "resources", StringComparison.OrdinalIgnoreCase)
                ? full
                : Path.Combine(full, "resources");
        }
        catch (Exception ex) when (
            ex is ArgumentException or NotSupportedException or PathTooLongException)
        {
            return null;
        }
    }
}
