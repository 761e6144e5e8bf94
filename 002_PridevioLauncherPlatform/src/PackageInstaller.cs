/*
 * Keeps a folder in line with a FILES manifest. InstallFilesAsync validates every entry first,
 * then, with bounded parallelism, fetches each file whose size or SHA-256 on disk differs.
 * PendingAsync hashes the same way to list and size what is missing. RemoveObsoleteFilesAsync
 * deletes a file only when it still matches its recorded hash. All three rely on
 * HasExpectedHashAsync.
 */
using System;
using System.Buffers;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Threading;
using System.Threading.Tasks;

namespace Pridevio.Launcher.Platform;

public sealed record InstallProgress(int CompletedFiles, int TotalFiles, string Path);

/// <summary>
/// DownloadBytes sums the stored, possibly gzip, sizes of the files still needed, and InstallBytes
/// sums their final sizes.
/// </summary>
public sealed record PendingFiles(IReadOnlyList<ManifestFile> Files, long DownloadBytes, long InstallBytes);

public sealed class PackageInstaller(SecureDownloader downloader, ContentCache? cache = null)
{
    public async Task InstallFilesAsync(
        PackageManifest manifest,
        string root,
        IReadOnlyList<Mirror> mirrors,
        int parallelism = 4,
        IProgress<InstallProgress>? progress = null,
        CancellationToken ct = default,
        DownloadControl? control = null,
        TransferMeter? meter = null,
        string transferPrefix = "",
        IReadOnlyCollection<ManifestFile>? only = null)
    {
        if (manifest.Schema != 1 || manifest.Files is null || manifest.Package?.InstallMode != "FILES")
            throw new InvalidDataException("Pacote de arquivos inválido.");
        if (parallelism is < 1 or > 8) throw new ArgumentOutOfRangeException(nameof(parallelism));
        // Destinations are compared case-insensitively, so a.txt and A.TXT in one manifest count
        // as duplicates.
        var destinations = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        foreach (var file in manifest.Files)
        {
            var destination = ManifestValidation.ResolveDestination(root, file.Path);
            if (!destinations.Add(destination)) throw new InvalidDataException("Caminho duplicado no manifesto.");
            // Each entry needs a valid SHA-256, sizes from 0 to 34,359,738,368 bytes (32 GiB),
            // codec none or gzip, and equal sizes when the codec is none.
            if (!ManifestValidation.IsSha256(file.Sha256) || file.Size < 0 || file.StoredSize < 0 ||
                file.Size > 34_359_738_368L || file.StoredSize > 34_359_738_368L ||
                file.Codec is not ("none" or "gzip") ||
                (file.Codec == "none" && file.Size != file.StoredSize))
                throw new InvalidDataException("Arquivo inválido no manifesto.");
        }
        // Rejects a manifest in which one path equals another plus .part or .verified, such as
        // data.bin and data.bin.part.
        foreach (var destination in destinations)
            if (destinations.Contains(destination + ".part") ||
                destinations.Contains(destination + ".verified"))
                throw new InvalidDataException("Caminhos de arquivos temporários se sobrepõem.");

        var completed = 0;
        // When only is given, just those files are processed, and they are refetched without a
        // hash check. Progress totals count the processed files.
        var targets = only ?? manifest.Files;
        await Parallel.ForEachAsync(targets, new ParallelOptions
        {
            MaxDegreeOfParallelism = parallelism,
            CancellationToken = ct
        }, async (file, token) =>
        {
            if (control is not null) await control.WaitAsync(token);
            var destination = ManifestValidation.ResolveDestination(root, file.Path);
            if (only is not null || !await HasExpectedHashAsync(destination, file, token))
            {
                // With a cache, the file is copied through it; otherwise it is downloaded straight
                // into the root. Metering is keyed by the prefix plus the manifest path.
                if (cache is null)
                    await downloader.DownloadAsync(
                        file, root, mirrors, token, control, meter?.ForFile(transferPrefix + file.Path));
                else await cache.CopyToAsync(
                        file, root, mirrors, token, control, meter?.ForFile(transferPrefix + file.Path));
            }
            progress?.Report(new InstallProgress(Interlocked.Increment(ref completed), targets.Count, file.Path));
        });
    }

    public async Task<IReadOnlyList<string>> RemoveObsoleteFilesAsync(
        IEnumerable<ManifestLocation> previous,
        IEnumerable<ManifestLocation> current,
        IEnumerable<string> allowedRoots,
        CancellationToken ct = default)
    {
        var kept = new List<string>();
        // A missing file is skipped. A file with no valid hash, or that no longer matches its
        // hash, is kept and returned. Only exact matches are deleted.
        foreach (var (root, file) in ManifestUnion.Removed(previous, current, allowedRoots))
        {
            ct.ThrowIfCancellationRequested();
            var path = ManifestValidation.ResolveDestination(root, file.Path);
            if (!File.Exists(path)) continue;
            if (!ManifestValidation.IsSha256(file.Sha256) || !await HasExpectedHashAsync(path, file, ct))
                kept.Add(path);
            else
            {
                ManifestValidation.RejectExistingLinks(root, path);
                File.Delete(path);
            }
        }
        return kept;
    }

    public static async Task<PendingFiles> PendingAsync(
        PackageManifest manifest,
        string root,
        int parallelism = 4,
        Action<long>? bytesRead = null,
        CancellationToken ct = default)
    {
        var files = manifest.Files ?? [];
        // Each file gets its own slot, so the parallel workers write results without locking, and
        // manifest order survives the filter.
        var missing = new bool[files.Count];
        await Parallel.ForEachAsync(Enumerable.Range(0, files.Count), new ParallelOptions
        {
            MaxDegreeOfParallelism = Math.Clamp(parallelism, 1, 8),
            CancellationToken = ct
        }, async (index, token) =>
        {
            missing[index] = !await HasExpectedHashAsync(
                ManifestValidation.ResolveDestination(root, files[index].Path),
                files[index],
                token,
                bytesRead);
        });
        var pending = files.Where((_, index) => missing[index]).ToArray();
        return new PendingFiles(pending, pending.Sum(file => file.StoredSize), pending.Sum(file => file.Size));
    }

    private static async Task<bool> HasExpectedHashAsync(
        string path, ManifestFile file, CancellationToken ct, Action<long>? bytesRead = null)
    {
        // A missing or wrong-length file still reports its full expected size to bytesRead, so the
        // scan total always equals the sum of the sizes. For example, a 10 MB entry that is 4 MB
        // on disk counts as 10 MB.
        if (!File.Exists(path))
        {
            bytesRead?.Invoke(file.Size);
            return false;
        }
        await using var stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read, 64 * 1024, true);
        if (stream.Length != file.Size) { bytesRead?.Invoke(file.Size); return false; }
        using var hash = IncrementalHash.CreateHash(HashAlgorithmName.SHA256);
        var buffer = ArrayPool<byte>.Shared.Rent(1024 * 1024);
        try
        {
            int read;
            while ((read = await stream.ReadAsync(buffer.AsMemory(0, buffer.Length), ct)) > 0)
            {
                hash.AppendData(buffer, 0, read);
                bytesRead?.Invoke(read);
            }
        }
        finally { ArrayPool<byte>.Shared.Return(buffer); }
        // The digest is compared in constant time with the bytes decoded from the manifest hex.
        return CryptographicOperations.FixedTimeEquals(
            hash.GetHashAndReset(),
            Convert.FromHexString(file.Sha256!));
    }
}
