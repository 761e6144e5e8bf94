using System.Text.Json;

namespace Pridevio.Launcher.Infrastructure;

/// <summary>Paths and preferences the launcher uses outside the MTA install directory.</summary>
/// <param name="WindowSize">Window footprint.</param>
/// <param name="MtaExecutablePath">Absolute path to <c>Multi Theft Auto.exe</c>, or null when not yet located.</param>
/// <param name="AutoLogin">When true, reuses the stored session to sign in on launch.</param>
/// <param name="Sounds">When true, plays the launcher sound effects.</param>
/// <param name="SizeChosen">Whether the player already picked a window size, or <c>null</c> when not yet chosen.</param>
/// <param name="LastProductId">The product section the player last expanded.</param>
/// <param name="TrayHintShown">Whether the one-time "minimised to tray" hint has already been shown.</param>
public sealed record LauncherSettings(
    LauncherWindowSize WindowSize,
    string? MtaExecutablePath = null,
    bool AutoLogin = true,
    bool Sounds = true,
    bool? SizeChosen = null,
    string? LastProductId = null,
    bool TrayHintShown = false)
{
    /// <summary>The settings used on the first run before any file exists.</summary>
    public static LauncherSettings Default { get; } = new(LauncherWindowSize.Small);
}

/// <summary>Reads and writes non-sensitive launcher settings in the per-user local app data folder.</summary>
public sealed class LauncherSettingsStore
{
    private static readonly JsonSerializerOptions JsonOptions = new(JsonSerializerDefaults.Web);
    private readonly string _directory;

    private string FilePath => Path.Combine(_directory, "settings.json");

    /// <summary>Uses the per-user local application data directory unless a directory is supplied for tests.</summary>
    public LauncherSettingsStore(string? directory = null)
    {
        _directory = directory ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Pridevio", "Launcher");
    }

    /// <summary>Reads persisted settings, falling back to defaults when the file is absent or corrupt.</summary>
    public async Task<LauncherSettings> ReadAsync(CancellationToken cancellationToken)
    {
        try
        {
            if (!File.Exists(FilePath)) return LauncherSettings.Default;
            await using var stream = File.OpenRead(FilePath);
            var parsed = await JsonSerializer.DeserializeAsync<LauncherSettings>(stream, JsonOptions, cancellationToken).ConfigureAwait(false);
            // A numeric WindowSize outside the enum still deserializes, so the entire file is
            // discarded instead of using an invalid size.
            return parsed is null || !Enum.IsDefined(parsed.WindowSize) ? LauncherSettings.Default : parsed;
        }
        catch (JsonException) { return LauncherSettings.Default; }
        catch (IOException) { return LauncherSettings.Default; }
    }

    /// <summary>Persists settings atomically.</summary>
    public async Task WriteAsync(LauncherSettings settings, CancellationToken cancellationToken)
    {
        // The directory is the same Launcher folder that also holds session.dat, so settings share
        // it with the encrypted token.
        Directory.CreateDirectory(_directory);
        var temporaryPath = FilePath + ".tmp";
        // The block form closes the stream before the move.
        await using (var stream = File.Create(temporaryPath))
            await JsonSerializer.SerializeAsync(stream, settings, JsonOptions, cancellationToken).ConfigureAwait(false);
        // Replacing via a temporary file means a crash leaves either the old or the new settings,
        // never a partial file.
        File.Move(temporaryPath, FilePath, true);
    }
}
