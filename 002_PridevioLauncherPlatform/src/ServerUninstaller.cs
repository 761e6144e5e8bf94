/*
 * Removes one product's "FILES"-mode installations. It reads the whole installation inventory and
 * plans removal against the manifests that must stay. It deletes the files, prunes directories
 * left empty, then drops the inventory records and reports how many files were removed and kept.
 */
namespace Pridevio.Launcher.Platform;

public sealed record UninstallResult(int FilesRemoved, int FilesKept);

public static class ServerUninstaller
{
    /// <summary>Somente instalações por arquivo podem ser desfeitas pelo launcher com segurança.</summary>
    public static async Task<UninstallResult> UninstallAsync(string productId, InstalledManifestStore store, PackageInstaller files, CancellationToken ct = default)
    {
        ManifestInventory inventory = await store.LoadInventoryAsync(ct);
        if (!inventory.Complete)
        {
            // An unreadable inventory could hide manifests that share files, so nothing is
            // removed.
            throw new InstallationException("INVENTORY_INCOMPLETE", "Não foi possível ler o registro das instalações. Use Verificar e tente de novo.", null);
        }
        InstalledManifest[] installations = inventory.Entries.Where(entry =>
            string.Equals(entry.ProductId, productId, StringComparison.OrdinalIgnoreCase)
            && entry.Manifest.Package?.InstallMode == "FILES").ToArray();
        // No matching installation means no files are touched and no record is deleted.
        if (installations.Length == 0)
        {
            return new UninstallResult(0, 0);
        }

        ManifestLocation[] currentLocations = inventory.Entries.Select(entry => new ManifestLocation(entry.TargetRoot, entry.Manifest)).ToArray();
        // Other products and non-"FILES" installs are protected, so files their manifests list are
        // not removed.
        ManifestLocation[] protectedLocations = inventory.Entries.Where(entry =>
            !string.Equals(entry.ProductId, productId, StringComparison.OrdinalIgnoreCase)
            || entry.Manifest.Package?.InstallMode != "FILES")
            .Select(entry => new ManifestLocation(entry.TargetRoot, entry.Manifest))
            .ToArray();
        string[] roots = installations.Select(entry => entry.TargetRoot).Distinct(StringComparer.OrdinalIgnoreCase).ToArray();
        // The plan is taken before removal so the directories of removed files are known for
        // pruning.
        var planned = ManifestUnion.Removed(currentLocations, protectedLocations, roots);
        IReadOnlyList<string> kept = await files.RemoveObsoleteFilesAsync(currentLocations, protectedLocations, roots, ct);

        foreach ((string root, string parent) in planned
            .Select(item => (item.Root, Directory: Path.GetDirectoryName(ManifestValidation.ResolveDestination(item.Root, item.File.Path))!))
            .Distinct()
            .OrderByDescending(item => item.Directory.Length))
        {
            PruneEmpty(parent, root);
        }
        foreach (InstalledManifest entry in installations)
        {
            // Records are deleted only after file removal, so a failure above leaves them for a
            // retry.
            await store.DeleteAsync(entry.ProductId, entry.PackageKey, ct);
        }
        // For example, 10 planned files with 2 kept give 8 removed and 2 kept.
        return new UninstallResult(planned.Count - kept.Count, kept.Count);
    }

    private static void PruneEmpty(string directory, string root)
    {
        string limit = Path.TrimEndingDirectorySeparator(Path.GetFullPath(root));
        string current = Path.TrimEndingDirectorySeparator(Path.GetFullPath(directory));
        // Walks upward while the path is strictly inside `root`, exists and is empty; `root`
        // itself is never deleted.
        while (current.Length > limit.Length && current.StartsWith(limit, StringComparison.OrdinalIgnoreCase)
            && Directory.Exists(current) && !Directory.EnumerateFileSystemEntries(current).Any())
        {
            // A directory that cannot be deleted ends pruning of that chain without failing the
            // uninstall.
            try { Directory.Delete(current); }
            catch (Exception ex) when (ex is IOException or UnauthorizedAccessException) { break; }
            current = Path.TrimEndingDirectorySeparator(Path.GetDirectoryName(current) ?? limit);
        }
    }
}
