/*
 * Returns a GUID string kept in the data directory, reusing a stored one that parses, or else
 * creating and saving a new one.
 */
using System.Text;

namespace Pridevio.Launcher.Services;

public static class InstallationIdentity
{
    public static async Task<string> GetAsync(string dataDirectory, CancellationToken ct)
    {
        var path = Path.Combine(dataDirectory, "installation-id");
        if (File.Exists(path) && Guid.TryParse(await File.ReadAllTextAsync(path, ct), out var existing))
            return existing.ToString();

        Directory.CreateDirectory(dataDirectory);
        var id = Guid.NewGuid().ToString();
        var temp = path + ".tmp";
        await File.WriteAllTextAsync(temp, id, Encoding.ASCII, ct);
        // The move overwrites an existing file that failed to parse.
        File.Move(temp, path, true);
        return id;
    }
}
