/*
 * Keeps one refresh token in a per-user file, encrypted with DPAPI under CurrentUser scope plus a
 * fixed entropy string. It serves ISecureSessionStore directly and IRefreshTokenStore through
 * explicit forwarding members, so both interfaces read and write the same file.
 */
using System.Security.Cryptography;
using System.Text;
using Pridevio.Launcher.Platform;

namespace Pridevio.Launcher.Infrastructure;

/// <summary>Stores the refresh token in an opaque per-user file protected by Windows DPAPI.</summary>
public sealed class SecureSessionStore : ISecureSessionStore, IRefreshTokenStore
{
    /// <summary>
    /// Unprotect needs the same entropy bytes that Protect used. Changing this value makes existing
    /// files fail to decrypt, and ReadRefreshTokenAsync then deletes them.
    /// </summary>
    private static readonly byte[] Entropy = Encoding.UTF8.GetBytes("Pridevio.Launcher.Session.v1");
    private readonly string _path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Pridevio", "Launcher", "session.dat");

    Task<string?> IRefreshTokenStore.ReadAsync(CancellationToken ct) => ReadRefreshTokenAsync(ct);
    Task IRefreshTokenStore.WriteAsync(string token, CancellationToken ct) => SaveRefreshTokenAsync(token, ct);
    Task IRefreshTokenStore.ClearAsync(CancellationToken ct) => ClearAsync(ct);

    /// <summary>Reads and decrypts the refresh token, if present.</summary>
    public async Task<string?> ReadRefreshTokenAsync(CancellationToken cancellationToken)
    {
        if (!File.Exists(_path)) return null;
        try
        {
            var encrypted = await File.ReadAllBytesAsync(_path, cancellationToken).ConfigureAwait(false);
            // A file that fails to decrypt, such as one written under another Windows user, throws
            // CryptographicException. The file is then deleted, so later reads do not try it
            // again.
            var plain = ProtectedData.Unprotect(encrypted, Entropy, DataProtectionScope.CurrentUser);
            return Encoding.UTF8.GetString(plain);
        }
        catch (CryptographicException) { await ClearAsync(cancellationToken).ConfigureAwait(false); return null; }
    }

    /// <summary>Encrypts and stores the refresh token atomically.</summary>
    public async Task SaveRefreshTokenAsync(string refreshToken, CancellationToken cancellationToken)
    {
        Directory.CreateDirectory(Path.GetDirectoryName(_path)!);
        var encrypted = ProtectedData.Protect(Encoding.UTF8.GetBytes(refreshToken), Entropy, DataProtectionScope.CurrentUser);
        var temporaryPath = _path + ".tmp";
        // The token is written to a .tmp file and then moved over the target with overwrite, so
        // the target holds either the old or the new encrypted token, never a partial write.
        await File.WriteAllBytesAsync(temporaryPath, encrypted, cancellationToken).ConfigureAwait(false);
        File.Move(temporaryPath, _path, true);
    }

    /// <summary>Deletes any persisted session material.</summary>
    public Task ClearAsync(CancellationToken cancellationToken)
    {
        // A missing file is skipped, so clearing twice is harmless. The delete runs synchronously
        // and the token is not used.
        if (File.Exists(_path)) File.Delete(_path);
        return Task.CompletedTask;
    }
}
