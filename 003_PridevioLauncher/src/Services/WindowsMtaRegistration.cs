using Microsoft.Win32;
using Pridevio.Launcher.Platform;

namespace Pridevio.Launcher.Services;

/// <summary>
/// The MTA 1.7 installation Windows has registered, and the check that an installer target is one
/// the MTA installer will really use.
/// </summary>
public sealed class WindowsMtaRegistration : IMtaRegistration, IMtaInstallTargetVerifier
{
    /// <summary>
    /// The registered install location, only when it holds an MTA installation.
    /// </summary>
    public string? GetRegisteredRoot()
    {
        using var key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\WOW6432Node\Multi Theft Auto: San Andreas All\1.7");
        return MtaInstallRoot.Validate(key?.GetValue("Last Install Location") as string);
    }

    /// <summary>
    /// An absolute folder outside Windows' own, that is the registered installation, or is new or
    /// empty while no installation is registered elsewhere (the installer would follow that one).
    /// </summary>
    public Task<bool> IsTargetGuaranteedAsync(string targetDirectory, CancellationToken cancellationToken)
    {
        cancellationToken.ThrowIfCancellationRequested();
        var windows = Environment.GetFolderPath(Environment.SpecialFolder.Windows);
        if (!Path.IsPathFullyQualified(targetDirectory) ||
            Path.GetFullPath(targetDirectory).StartsWith(windows, StringComparison.OrdinalIgnoreCase))
            return Task.FromResult(false);
        var registered = GetRegisteredRoot();
        if (registered is not null)
            return Task.FromResult(string.Equals(Path.TrimEndingDirectorySeparator(Path.GetFullPath(targetDirectory)),
                Path.TrimEndingDirectorySeparator(registered), StringComparison.OrdinalIgnoreCase));
        return Task.FromResult(!Directory.Exists(targetDirectory) || !Directory.EnumerateFileSystemEntries(targetDirectory).Any());
    }
}
