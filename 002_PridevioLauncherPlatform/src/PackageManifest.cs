namespace Pridevio.Launcher.Platform;

/// <summary>
/// One file of a package. Size is the installed length and StoredSize the length on the mirror,
/// which differs from Size only when Codec is "gzip".
/// </summary>
public sealed record ManifestFile(string? Path, string? Sha256, long Size, long StoredSize, string Codec = "none");

/// <summary>
/// Key, kind, target and install mode must match the package published in the install plan.
/// </summary>
public sealed record ManifestPackage(string? Key, string? Kind, string? Target, string? InstallMode);

public sealed record PackageManifest(int Schema, string? Version, ManifestPackage? Package, IReadOnlyList<ManifestFile>? Files);
