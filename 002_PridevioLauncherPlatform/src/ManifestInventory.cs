/*
 * Entries holds the installed manifests that could be read; Complete is false if any record was
 * skipped.
 */
namespace Pridevio.Launcher.Platform;

public sealed record InstalledManifest(string ProductId, string PackageKey,
    string TargetRoot, PackageManifest Manifest);

public sealed record ManifestInventory(IReadOnlyList<InstalledManifest> Entries,
    bool Complete);
