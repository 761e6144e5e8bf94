namespace Pridevio.Launcher.Services;

/// <summary>
/// The launcher update channel: "STABLE", unless the data folder's update-channel file says "BETA".
/// </summary>
public static class UpdateChannel
{
    public static string Current(string dataDirectory)
    {
        var path = Path.Combine(dataDirectory, "update-channel");
        try
        {
            return File.Exists(path) && string.Equals(File.ReadAllText(path).Trim(), "BETA", StringComparison.OrdinalIgnoreCase)
                ? "BETA"
                : "STABLE";
        }
        catch (IOException)
        {
            return "STABLE";
        }
    }
}
