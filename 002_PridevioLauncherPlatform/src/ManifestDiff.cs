/*
 * Sorts the files of two manifests into added, changed, unchanged and removed lists by matching
 * paths without regard to case; a null previous manifest makes every current file count as added.
 */
namespace Pridevio.Launcher.Platform;

public sealed record ManifestChanges(IReadOnlyList<ManifestFile> Added,IReadOnlyList<ManifestFile> Changed,
    IReadOnlyList<ManifestFile> Unchanged,IReadOnlyList<ManifestFile> Removed);

public static class ManifestDiff
{
    public static ManifestChanges Compare(PackageManifest? previous,PackageManifest current)
    {
        // A null Path throws InvalidDataException, and two paths differing only in case make
        // ToDictionary throw ArgumentException.
        var old=(previous?.Files??[]).ToDictionary(f=>f.Path??throw new InvalidDataException("Caminho ausente."),StringComparer.OrdinalIgnoreCase);
        var newFiles=(current.Files??throw new InvalidDataException("Manifesto sem arquivos.")).ToDictionary(f=>f.Path??throw new InvalidDataException("Caminho ausente."),
            StringComparer.OrdinalIgnoreCase);
        var added=new List<ManifestFile>();var changed=new List<ManifestFile>();var unchanged=new List<ManifestFile>();
        foreach(var (path,file) in newFiles)
        {
            if(!old.TryGetValue(path,out var before))added.Add(file);
            else if(file.Size==before.Size&&string.Equals(file.Sha256,before.Sha256,StringComparison.OrdinalIgnoreCase))unchanged.Add(file);
            else changed.Add(file);
        }
        // Removed files are those in the old manifest whose path is absent from the new one.
        return new(added,changed,unchanged,[..old.Where(pair=>!newFiles.ContainsKey(pair.Key)).Select(pair=>pair.Value)]);
    }
}
