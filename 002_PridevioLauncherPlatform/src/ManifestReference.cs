/*
 * Locates a manifest by a nullable path or URL; only the Sha256 string is non-nullable.
 */
namespace Pridevio.Launcher.Platform;

public sealed record ManifestReference(
    string? Path,
    string? Url,
    string Sha256,
    long? Size);
