/*
 * Downloads launcher manifests, manifest files and update installers, and accepts their bytes only
 * when size and SHA-256 match. All requests go through `_policy.Validate` and one `HttpClient`.
 * `FetchPartAsync` writes or resumes a ".part" file, and `CopyBoundedAsync` enforces the byte
 * limit, the per-read timeout and progress for every body copied. `DownloadAsync` tries mirrors in
 * order, and `StageUpdateAsync` uses a single URL. Each of them checks size and hash before moving
 * the file onto its final name.
 */
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Net.Http.Headers;
using System.Net.Http.Json;
using System.Runtime.ExceptionServices;
using System.Security.Cryptography;

namespace Pridevio.Launcher.Platform;

/// <summary>Launcher downloader with redirect, host, and size control.</summary>
public sealed class SecureDownloader : IDisposable
{
    private readonly HttpClient _http;
    private readonly TrustedDownloadPolicy _policy;
    private readonly bool _ownsClient;

    /// <summary>
    /// The owned client is built with automatic redirects off, so a 3xx response reaches
    /// `EnsureSuccessStatusCode` and fails as a non-success status instead of being followed.
    /// </summary>
    public SecureDownloader(TrustedDownloadPolicy policy)
        : this(new HttpClient(new SocketsHttpHandler { AllowAutoRedirect = false }), policy, ownsClient: true)
    {
    }

    /// <summary>
    /// The caller keeps ownership of this client, so `Dispose` leaves it open, and its redirect
    /// setting is used as given.
    /// </summary>
    public SecureDownloader(HttpClient client, TrustedDownloadPolicy policy)
        : this(client, policy, ownsClient: false)
    {
    }

    private SecureDownloader(HttpClient client, TrustedDownloadPolicy policy, bool ownsClient)
    {
        _http = client;
        _policy = policy;
        _ownsClient = ownsClient;
        LauncherUserAgent.Configure(_http);
    }

    public async Task<PackageManifest> FetchManifestAsync(ManifestReference reference, CancellationToken ct = default)
    {
        // The awaited fetch is evaluated before `reference.Size!.Value`, so the null and range
        // check in `FetchManifestBytesAsync` has already rejected a missing size.
        return ManifestValidation.ParseVerified(await FetchManifestBytesAsync(reference, ct), reference.Sha256, reference.Size!.Value);
    }

    public async Task<byte[]> FetchManifestBytesAsync(ManifestReference reference, CancellationToken ct = default)
    {
        // A null size also fails the pattern, and the accepted range is 0 to 64 MiB (67,108,864
        // bytes).
        if (reference.Url is null || !ManifestValidation.IsSha256(reference.Sha256)
            || reference.Size is not (>= 0 and <= 64L * 1024 * 1024))
        {
            throw new InvalidDataException("Referência de manifesto inválida.");
        }
        using HttpResponseMessage response = await _http.GetAsync(_policy.Validate(reference.Url), HttpCompletionOption.ResponseHeadersRead, ct);
        response.EnsureSuccessStatusCode();
        await using Stream input = await response.Content.ReadAsStreamAsync(ct);
        using MemoryStream output = new();
        // A body longer than the declared size fails here, while a shorter one is left for the
        // parse below, which gets the expected size.
        await CopyBoundedAsync(input, output, reference.Size.Value, ct);
        byte[] bytes = output.ToArray();
        // The parsed result is discarded, and this call runs on the exact bytes that are then
        // returned to the caller.
        ManifestValidation.ParseVerified(bytes, reference.Sha256, reference.Size.Value);
        return bytes;
    }

    /// <summary>
    /// Downloads one manifest file to root. Mirrors are tried by priority; each serves content by
    /// its SHA-256, so any manifest path of the same content shares one address. The stored bytes
    /// go to a ".part" file (resumed when one is left), a "gzip" file is unpacked to a ".verified"
    /// side file, and the file takes its name only after its size and hash match.
    /// </summary>
    public async Task DownloadAsync(ManifestFile file, string root, IReadOnlyList<Mirror> mirrors, CancellationToken ct = default,
        DownloadControl? control = null, IProgress<long>? bytesDownloaded = null)
    {
        // `Size` is the final content length and `StoredSize` is the length on the wire; for
        // "gzip" the stored size is the compressed one.
        if (!ManifestValidation.IsSha256(file.Sha256) || file.Size < 0 || file.StoredSize < 0 || file.Codec is not ("none" or "gzip"))
        {
            throw new InvalidDataException("Arquivo inválido no manifesto.");
        }
        string destination = ManifestValidation.ResolveDestination(root, file.Path);
        string partial = destination + ".part";
        string unpacked = destination + ".verified";
        Directory.CreateDirectory(Path.GetDirectoryName(destination)!);
        // If the mirror list is empty, the loop never runs and this error ends up wrapped in the
        // `IOException` below.
        Exception? failure = new InvalidDataException("Nenhum espelho disponível.");
        // Mirrors without a priority sort last, and mirrors with equal priority keep their list
        // order because `OrderBy` is stable.
        foreach (Mirror mirror in mirrors.OrderBy(item => item.Priority ?? int.MaxValue))
        {
            try
            {
                ManifestValidation.RejectExistingLinks(root, partial);
                // Trailing slashes are trimmed from the base URL so exactly one slash separates it
                // from the lowercase hash.
                await FetchPartAsync(_policy.Validate(mirror.BaseUrl.TrimEnd('/') + "/" + file.Sha256!.ToLowerInvariant()),
                    partial, file.StoredSize, ct, control, bytesDownloaded);
                string verified = partial;
                if (file.Codec == "gzip")
                {
                    ManifestValidation.RejectExistingLinks(root, unpacked);
                    await using (FileStream packed = new(partial, FileMode.Open, FileAccess.Read, FileShare.Read, 65536, useAsync: true))
                    await using (GZipStream input = new(packed, CompressionMode.Decompress))
                    await using (FileStream output = new(unpacked, FileMode.Create, FileAccess.Write, FileShare.None, 65536, useAsync: true))
                    {
                        // Decompressed output is capped at `file.Size`, so a gzip stream that
                        // expands beyond that is rejected as bad content.
                        await CopyBoundedAsync(input, output, file.Size, ct, control);
                    }
                    verified = unpacked;
                }
                await using (FileStream stream = new(verified, FileMode.Open, FileAccess.Read, FileShare.Read, 65536, useAsync: true))
                {
                    // For gzip the unpacked file is checked, so the hash covers the content after
                    // decompression.
                    if (stream.Length != file.Size || !CryptographicOperations.FixedTimeEquals(
                        await SHA256.HashDataAsync(stream, ct), Convert.FromHexString(file.Sha256)))
                    {
                        throw new InvalidDataException("Hash do arquivo divergente.");
                    }
                }
                ManifestValidation.RejectExistingLinks(root, destination);
                ManifestValidation.RejectExistingLinks(root, verified);
                File.Move(verified, destination, overwrite: true);
                // For "none" the part file has already been moved, and `File.Delete` does nothing
                // when the file is absent; for gzip this removes the compressed copy.
                File.Delete(partial);
                return;
            }
            catch (Exception error) when (!ct.IsCancellationRequested &&
                error is HttpRequestException or IOException or InvalidDataException or OperationCanceledException)
            {
                // Bad content is discarded before the next mirror; a broken transfer keeps its
                // ".part" so the next mirror resumes it.
                if (error is InvalidDataException)
                {
                    File.Delete(partial);
                }
                File.Delete(unpacked);
                failure = error;
            }
        }
        // Content that failed its checks surfaces wrapped in an IOException, as InstallationErrors
        // expects; network and disk failures keep their own type.
        if (failure is InvalidDataException)
        {
            throw new IOException("Não foi possível baixar " + file.Path + ".", failure);
        }
        // Rethrows the last mirror's error with its original stack trace.
        ExceptionDispatchInfo.Throw(failure);
    }

    public async Task<string> StageUpdateAsync(UpdateFile file, string stagingRoot, CancellationToken ct = default, IProgress<long>? bytesDownloaded = null)
    {
        // An unknown kind maps to an empty extension, which the check below rejects.
        string extension = file.Kind switch
        {
            "EXE" => ".exe",
            "MSI" => ".msi",
            "ZIP" => ".zip",
            "MSIX" => ".msix",
            "MSIXBUNDLE" => ".msixbundle",
            _ => ""
        };
        // The accepted size is 1 byte to 2 GiB; unlike manifests, a zero-byte update is refused.
        if (extension.Length == 0 || string.IsNullOrWhiteSpace(file.Name) || file.Url is null || !ManifestValidation.IsSha256(file.Sha256)
            || file.Size is not (> 0 and <= 2L * 1024 * 1024 * 1024))
        {
            throw new InvalidDataException("Atualização inválida.");
        }
        // The name must be a bare file name ending in its kind's extension; for example, kind
        // "MSI" with "setup.MSI" passes and "setup.exe" fails.
        if (file.Name.Contains('/') || file.Name.Contains('\\')
            || !file.Name.EndsWith(extension, StringComparison.OrdinalIgnoreCase))
        {
            throw new InvalidDataException("Nome do instalador inválido.");
        }
        string destination = ManifestValidation.ResolveDestination(stagingRoot, file.Name);
        string partial = destination + ".part";
        Directory.CreateDirectory(Path.GetDirectoryName(destination)!);
        ManifestValidation.RejectExistingLinks(stagingRoot, destination);
        ManifestValidation.RejectExistingLinks(stagingRoot, partial);
        try
        {
            // Passing no control means an update download is not paused between chunks.
            await FetchPartAsync(_policy.Validate(file.Url), partial, file.Size.Value, ct, null, bytesDownloaded);
            await using (FileStream stream = new(partial, FileMode.Open, FileAccess.Read, FileShare.Read, 65536, useAsync: true))
            {
                if (stream.Length != file.Size || !CryptographicOperations.FixedTimeEquals(
                    await SHA256.HashDataAsync(stream, ct), Convert.FromHexString(file.Sha256)))
                {
                    throw new InvalidDataException("Hash da atualização divergente.");
                }
            }
            // The link checks are repeated after the download, just before the move, as well as
            // before it.
            ManifestValidation.RejectExistingLinks(stagingRoot, destination);
            ManifestValidation.RejectExistingLinks(stagingRoot, partial);
            File.Move(partial, destination, overwrite: true);
            return destination;
        }
        catch (InvalidDataException)
        {
            if (File.Exists(partial))
            {
                File.Delete(partial);
            }
            throw;
        }
    }

    private async Task FetchPartAsync(
        Uri uri, string path, long size, CancellationToken ct, DownloadControl? control = null, IProgress<long>? bytesDownloaded = null)
    {
        long already = File.Exists(path) ? new FileInfo(path).Length : 0;
        // A part file longer than expected cannot be a prefix of the content, so it is dropped and
        // the download starts over.
        if (already > size)
        {
            File.Delete(path);
            already = 0;
        }
        bytesDownloaded?.Report(already);
        // A complete part file skips the request. A zero-size file with no part on disk still
        // fetches, because `File.Exists` is false.
        if (already == size && File.Exists(path))
        {
            return;
        }
        using HttpRequestMessage request = new(HttpMethod.Get, uri);
        if (already > 0)
        {
            request.Headers.Range = new RangeHeaderValue(already, null);
        }
        using CancellationTokenSource gate = CancellationTokenSource.CreateLinkedTokenSource(ct);
        // This 30-second limit covers only the request up to the response headers; the body is
        // read with `ct` and per-read timeouts.
        gate.CancelAfter(TimeSpan.FromSeconds(30));
        using HttpResponseMessage response = await _http.SendAsync(request, HttpCompletionOption.ResponseHeadersRead, gate.Token);
        response.EnsureSuccessStatusCode();
        if (response.StatusCode == HttpStatusCode.PartialContent)
        {
            // With 400 of 1000 bytes on disk, the server must answer with a range starting at 400
            // and a total length of 1000.
            if (response.Content.Headers.ContentRange?.From != already || response.Content.Headers.ContentRange?.Length != size)
            {
                throw new InvalidDataException("Resposta de retomada inválida.");
            }
        }
        else if (response.StatusCode == HttpStatusCode.OK)
        {
            // The server ignored the range and sent the whole body, so the file is recreated
            // instead of appended to.
            already = 0;
        }
        else
        {
            throw new InvalidDataException("Resposta de download inválida.");
        }

        await using FileStream output = new(path, already == 0 ? FileMode.Create : FileMode.Append, FileAccess.Write, FileShare.None, 65536, useAsync: true);
        await using Stream input = await response.Content.ReadAsStreamAsync(ct);
        // The limit is the remaining byte count, and progress is reported as an absolute position
        // by adding `already`.
        await CopyBoundedAsync(input, output, size - already, ct, control, bytesDownloaded, offset: already);
        // A short body throws `IOException`, not `InvalidDataException`, so callers keep the part
        // for resuming.
        if (output.Length != size)
        {
            throw new IOException("Download incompleto.");
        }
    }

    private static async Task CopyBoundedAsync(
        Stream source,
        Stream target,
        long limit,
        CancellationToken ct,
        DownloadControl? control = null,
        IProgress<long>? progress = null,
        long offset = 0)
    {
        byte[] buffer = new byte[64 * 1024];
        long count = 0;
        while (true)
        {
            if (control is not null)
            {
                // Awaited before every read, so the transfer proceeds chunk by chunk under the
                // control's gate.
                await control.WaitAsync(ct);
            }
            using CancellationTokenSource readTimeout = CancellationTokenSource.CreateLinkedTokenSource(ct);
            // Each read gets its own 30-second budget linked to `ct`, so a stalled stream fails
            // without limiting total transfer time.
            readTimeout.CancelAfter(TimeSpan.FromSeconds(30));
            int read = await source.ReadAsync(buffer, readTimeout.Token);
            if (read == 0)
            {
                break;
            }
            count = checked(count + read);
            // The check runs before the write, so no more than `limit` bytes ever reach the
            // target.
            if (count > limit)
            {
                throw new InvalidDataException("O arquivo excede o tamanho esperado.");
            }
            await target.WriteAsync(buffer.AsMemory(0, read), ct);
            progress?.Report(offset + count);
        }
    }

    public void Dispose()
    {
        // Only the client created by the policy-only constructor is disposed.
        if (_ownsClient)
        {
            _http.Dispose();
        }
    }
}
