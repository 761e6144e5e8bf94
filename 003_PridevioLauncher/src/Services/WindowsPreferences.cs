/*
 * Reads and changes two per-user Windows settings for the running launcher: a value in the current
 * user's Run registry key that starts it at sign-in, and a desktop Internet shortcut to its
 * executable. The methods share no state; each one recomputes the executable path and the shortcut
 * location when it is called.
 */
using Microsoft.Win32;

namespace Pridevio.Launcher.Services;

/// <summary>
/// Windows-side preferences: starting with Windows (the user's Run key) and the desktop shortcut.
/// </summary>
public static class WindowsPreferences
{
    private const string RunKey = @"Software\Microsoft\Windows\CurrentVersion\Run";
    private const string RunValue = "PridevioLauncher";

    /// <summary>
    /// Falls back to the executable in the app's base directory when the runtime cannot report the
    /// process path.
    /// </summary>
    private static string Executable => Environment.ProcessPath ?? Path.Combine(AppContext.BaseDirectory, "PridevioLauncher.exe");

    private static string ShortcutPath => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory), "Pridevio Launcher.url");

    public static bool StartsWithWindows()
    {
        using var key = Registry.CurrentUser.OpenSubKey(RunKey);
        // Contains rather than equality, so the quoted value written below still counts as
        // enabled, while a value pointing at another copy of the launcher does not.
        return key?.GetValue(RunValue) is string command && command.Contains(Executable, StringComparison.OrdinalIgnoreCase);
    }

    public static void SetStartsWithWindows(bool enabled)
    {
        using var key = Registry.CurrentUser.CreateSubKey(RunKey);
        // Quotes the path so a folder name with spaces stays one command token.
        if (enabled) key.SetValue(RunValue, $"\"{Executable}\"");
        else key.DeleteValue(RunValue, false);
    }

    public static bool HasDesktopShortcut() => File.Exists(ShortcutPath);

    /// <summary>
    /// An Internet shortcut to the executable, which needs no shell COM objects.
    /// </summary>
    public static void CreateDesktopShortcut() =>
        File.WriteAllText(ShortcutPath, $"[InternetShortcut]\r\nURL={new Uri(Executable).AbsoluteUri}\r\nIconFile={Executable}\r\nIconIndex=0\r\n");

    public static void RemoveDesktopShortcut() => File.Delete(ShortcutPath);
}
