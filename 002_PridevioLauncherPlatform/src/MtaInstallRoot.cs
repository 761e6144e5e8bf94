/*
 * Accepts a location only if it is fully qualified and MTA\core.dll exists under its normalised
 * form, and then returns that full path.
 */
using System;
using System.IO;

namespace Pridevio.Launcher.Platform;

public static class MtaInstallRoot
{
    public static string? Validate(string? location, Func<string, bool>? fileExists = null)
    {
        if (string.IsNullOrWhiteSpace(location) || !Path.IsPathFullyQualified(location)) return null;
        var full = Path.GetFullPath(location);
        fileExists ??= File.Exists;
        return fileExists(Path.Combine(full, "MTA", "core.dll")) ? full : null;
    }
}
