using Pridevio.Launcher.Platform;

namespace Pridevio.Launcher.Services;

/// <summary>
/// The free bytes of the drive that holds a path, for the current user.
/// </summary>
public sealed class WindowsDiskSpace : IDiskSpaceProbe
{
    public long GetAvailableBytes(string path) =>
        new DriveInfo(Path.GetPathRoot(Path.GetFullPath(path))!).AvailableFreeSpace;
}
