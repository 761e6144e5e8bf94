/*
 * Immutable release record wrapping a ManifestReference; only Id, Version, Title, Notes and
 * Manifest are non-nullable, and equality compares every field by value, including the nested
 * manifest.
 */
namespace Pridevio.Launcher.Platform;

public sealed record PackageRelease(
    string Id,
    string Version,
    int? Build,
    string Title,
    string Notes,
    string? Channel,
    bool? IsMandatory,
    DateTimeOffset? PublishedAt,
    int? FileCount,
    long? TotalSize,
    long? StoredSize,
    ManifestReference Manifest);
