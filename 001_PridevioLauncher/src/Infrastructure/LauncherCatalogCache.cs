using System.Text.Json;
using Pridevio.Launcher.Contracts;

namespace Pridevio.Launcher.Infrastructure;

/// <summary>
/// Persists the last successfully fetched public catalog to a per-user file under LocalApplicationData.
/// </summary>
public sealed class LauncherCatalogCache
{
    private static readonly JsonSerializerOptions JsonOptions = new(JsonSerializerDefaults.Web);
    private readonly string _directory;

    /// <summary>
    /// The versioned file name means a cache in an older format is simply never read.
    /// </summary>
    private string FilePath => Path.Combine(_directory, "catalog-v3.json");

    /// <summary>Uses the per-user local application data directory unless a directory is supplied for tests.</summary>
    public LauncherCatalogCache(string? directory = null)
    {
        _directory = directory ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Pridevio", "Launcher", "cache");
    }

    /// <summary>Reads the last cached catalog, or <c>null</c> when no valid cache exists.</summary>
    public async Task<LauncherCatalog?> ReadAsync(CancellationToken cancellationToken)
    {
        try
        {
            // The existence check sits inside the try because the file can vanish between check
            // and open.
            if (!File.Exists(FilePath)) return null;
            await using var stream = File.OpenRead(FilePath);
            return await JsonSerializer.DeserializeAsync<LauncherCatalog>(stream, JsonOptions, cancellationToken).ConfigureAwait(false);
        }
        catch (JsonException) { return null; }
        catch (IOException) { return null; }
    }

    /// <summary>Persists a catalog atomically.</summary>
    public async Task WriteAsync(LauncherCatalog catalog, CancellationToken cancellationToken)
    {
        Directory.CreateDirectory(_directory);
        var temporary = FilePath + ".tmp";
        // The stream is closed before the move, because an open file cannot be replaced.
        await using (var stream = File.Create(temporary))
            await JsonSerializer.SerializeAsync(stream, catalog, JsonOptions, cancellationToken).ConfigureAwait(false);
        // Overwriting the destination keeps the old catalog intact until the new one is fully
        // written.
        File.Move(temporary, FilePath, true);
    }
}
