/*
 * Picks the MTA client executable by trying sources in a fixed priority: the preferred path, then
 * the registered values, then the default folders, and last the protocol handler. The protocol
 * handler is accepted only from a folder with a 1.7 segment. Every candidate must be named Multi
 * Theft Auto.exe, compared case-insensitively, and must pass the injected existence check.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Pridevio.Launcher.Platform;

public static class MtaClientSelection
{
    public const string ExecutableName = "Multi Theft Auto.exe";

    public static string? Choose(
        string? preferred,
        IEnumerable<string?> registered17,
        IEnumerable<string> default17,
        string? protocolHandler,
        Func<string, bool> exists)
    {
        bool Ok(string? path) =>
            !string.IsNullOrWhiteSpace(path) &&
            string.Equals(Path.GetFileName(path), ExecutableName, StringComparison.OrdinalIgnoreCase) &&
            exists(path);

        string? FromFolderOrExe(string? value)
        {
            if (string.IsNullOrWhiteSpace(value)) return null;
            // Spaces and surrounding quotes are stripped from each registered value. The value is
            // tried first as the executable itself and then as a folder that holds it.
            var trimmed = value.Trim().Trim('"');
            if (Ok(trimmed)) return trimmed;
            var inFolder = Path.Combine(trimmed, ExecutableName);
            return Ok(inFolder) ? inFolder : null;
        }

        if (Ok(preferred)) return preferred;
        foreach (var path in registered17)
        {
            var h = FromFolderOrExe(path);
            if (h is not null) return h;
        }
        foreach (var dir in default17)
        {
            var pth = Path.Combine(dir, ExecutableName);
            if (Ok(pth)) return pth;
        }
        return Ok(protocolHandler) && Is17Folder(Path.GetDirectoryName(protocolHandler)) ? protocolHandler : null;
    }

    /// <summary>
    /// This is true when any path segment contains 1.7, so C:\Games\MTA San Andreas 1.7 qualifies
    /// but C:\Games\MTA does not.
    /// </summary>
    public static bool Is17Folder(string? directory) =>
        !string.IsNullOrWhiteSpace(directory) &&
        directory.Split(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar)
            .Any(static part => part.Contains("1.7", StringComparison.Ordinal));
}
