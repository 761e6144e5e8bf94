/*
 * Immutable settings record; the MTA executable path is optional and defaults to null.
 */
namespace Pridevio.Launcher.Configuration;

public sealed record LauncherConfiguration(
    string Environment,
    Uri ApiBaseUri,
    string VersionLabel,
    bool IsProduction,
    string? PreferredMtaExecutablePath = null);
