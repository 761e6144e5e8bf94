/*
 * Keeps one JSON record per product and package pair in a single directory, each holding the
 * release id, the raw manifest bytes, their SHA-256 and an optional install root. SaveAsync checks
 * the manifest with ManifestValidation.ParseVerified before writing anything, and LoadAsync runs
 * the same check again on the stored bytes. LoadInventoryAsync scans every record and skips the
 * ones it cannot use, reporting that through the Complete flag rather than failing.
 */
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;

namespace Pridevio.Launcher.Platform;

public sealed class InstalledManifestStore(string directory)
{
    private static readonly JsonSerializerOptions JsonOptions = new(JsonSerializerDefaults.Web);

    public async Task SaveAsync(string productId, string packageKey, string releaseId,
        byte[] manifestBytes, string sha256, CancellationToken ct = default,
        string? targetRoot = null)
    {
        // A manifest larger than 64 MiB is rejected here before any hashing or parsing is done.
        if (string.IsNullOrWhiteSpace(releaseId) || manifestBytes.Length > 64 * 1024 * 1024)
            throw new InvalidDataException("Identificação de release ou manifesto inválido.");
        // The parsed result is discarded, since only the check matters; if it throws, the
        // directory and any existing record are left untouched.
        ManifestValidation.ParseVerified(manifestBytes, sha256, manifestBytes.Length);
        Directory.CreateDirectory(directory);
        var path = PathFor(productId, packageKey);
        var temporary = path + ".tmp";
        var record = new StoredManifest(releaseId, sha256, manifestBytes, productId,
            packageKey, targetRoot is null ? null : Path.GetFullPath(targetRoot));
        await using (var file = new FileStream(temporary, FileMode.Create, FileAccess.Write,
            FileShare.None, 65536, true))
            await JsonSerializer.SerializeAsync(file, record, JsonOptions, ct);
        // The old record is overwritten only after the new one has been fully serialized to the
        // temporary file.
        File.Move(temporary, path, true);
    }

    public Task DeleteAsync(string productId, string packageKey, CancellationToken ct = default)
    {
        ct.ThrowIfCancellationRequested();
        var path = PathFor(productId, packageKey);
        if (File.Exists(path))
            File.Delete(path);
        return Task.CompletedTask;
    }

    public async Task<(string ReleaseId, PackageManifest Manifest)?> LoadAsync(string productId,
        string packageKey,
        CancellationToken ct = default)
    {
        var path = PathFor(productId, packageKey);
        if (!File.Exists(path))
            return null;
        await using var file = new FileStream(path, FileMode.Open, FileAccess.Read,
            FileShare.Read, 65536, true);
        // The limit is 94 MiB because byte arrays are serialized as base64: 64 MiB becomes about
        // 85.3 MiB, and the rest leaves room for the other fields.
        if (file.Length > 64L * 1024 * 1024 + 30L * 1024 * 1024)
            throw new InvalidDataException("Registro de manifesto excede o limite.");
        var record = await JsonSerializer.DeserializeAsync<StoredManifest>(file, JsonOptions, ct)
            ?? throw new InvalidDataException("Registro de manifesto inválido.");
        if (record.Bytes is null || string.IsNullOrWhiteSpace(record.ReleaseId) ||
            record.Bytes.Length > 64 * 1024 * 1024)
            throw new InvalidDataException("Registro de manifesto inválido.");
        // The stored hash is checked again on every load, so corrupted or edited bytes are never
        // returned unverified.
        return (record.ReleaseId,
            ManifestValidation.ParseVerified(record.Bytes, record.Sha256, record.Bytes.Length));
    }

    public async Task<ManifestInventory> LoadInventoryAsync(CancellationToken ct = default)
    {
        var result = new List<InstalledManifest>();
        if (!Directory.Exists(directory))
            return new ManifestInventory(result, Complete: true);
        var complete = true;
        // Only the top level is scanned, and file names are not compared with the keys inside each
        // record.
        foreach (var path in Directory.EnumerateFiles(directory, "*.json"))
        {
            ct.ThrowIfCancellationRequested();
            try
            {
                await using var file = new FileStream(path, FileMode.Open, FileAccess.Read,
                    FileShare.Read, 65536, true);
                if (file.Length > 64L * 1024 * 1024 + 30L * 1024 * 1024)
                {
                    complete = false; continue;
                }
                var record = await JsonSerializer.DeserializeAsync<StoredManifest>(file,
                    JsonOptions, ct);
                // Records saved without a target root still load through LoadAsync, but they are
                // left out here.
                if (record?.Bytes is null || record.Bytes.Length > 64 * 1024 * 1024 ||
                    string.IsNullOrWhiteSpace(record.ProductId) ||
                    string.IsNullOrWhiteSpace(record.PackageKey) ||
                    string.IsNullOrWhiteSpace(record.TargetRoot))
                {
                    complete = false; continue;
                }
                var manifest = ManifestValidation.ParseVerified(record.Bytes,
                    record.Sha256, record.Bytes.Length);
                result.Add(new InstalledManifest(record.ProductId,
                    record.PackageKey, record.TargetRoot, manifest));
            }
            catch (Exception ex) when (ex is IOException or JsonException or
                UnauthorizedAccessException or InvalidDataException or ArgumentException)
            {
                // Cancellation is not in the filter, so it still ends the whole scan.
                complete = false;
            }
        }
        return new ManifestInventory(result, complete);
    }

    /// <summary>
    /// The trailing fields default to null so that records missing them still deserialize.
    /// </summary>
    private sealed record StoredManifest(string ReleaseId, string Sha256,
        byte[] Bytes, string? ProductId = null, string? PackageKey = null,
        string? TargetRoot = null);

    private string PathFor(string productId, string packageKey)
    {
        if (string.IsNullOrWhiteSpace(productId) ||
            string.IsNullOrWhiteSpace(packageKey))
            throw new ArgumentException("Produto e pacote são obrigatórios.");
        // The NUL separator keeps pairs such as ("ab","c") and ("a","bc") from hashing to the same
        // file.
        var key = SHA256.HashData(Encoding.UTF8.GetBytes(productId + "\0" + packageKey));
        return System.IO.Path.Combine(directory, Convert.ToHexString(key) + ".json");
    }
}
