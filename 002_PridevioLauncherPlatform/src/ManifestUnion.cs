namespace Pridevio.Launcher.Platform;

public static class ManifestUnion
{
    /// <summary>
    /// Files listed in previous that no current manifest places at the same destination (compared
    /// ignoring case) and that lie under one of allowedRoots; each destination is listed once.
    /// </summary>
    public static IReadOnlyList<(string Root, ManifestFile File)> Removed(
        IEnumerable<ManifestLocation> previous,
        IEnumerable<ManifestLocation> current,
        IEnumerable<string> allowedRoots)
    {
        var owned = current
            .SelectMany(location => (location.Manifest.Files ?? []).Select(file => ManifestValidation.ResolveDestination(location.Root, file.Path)))
            .ToHashSet(StringComparer.OrdinalIgnoreCase);
        var roots = allowedRoots.Select(root => Path.TrimEndingDirectorySeparator(Path.GetFullPath(root)) + Path.DirectorySeparatorChar).ToArray();
        var seen = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        var removed = new List<(string Root, ManifestFile File)>();
        foreach (var location in previous)
            foreach (var file in location.Manifest.Files ?? [])
            {
                var destination = ManifestValidation.ResolveDestination(location.Root, file.Path);
                if (!owned.Contains(destination) && roots.Any(root => destination.StartsWith(root, StringComparison.OrdinalIgnoreCase)) && seen.Add(destination))
                    removed.Add((location.Root, file));
            }
        return removed;
    }
}
