using System.Diagnostics;

namespace Pridevio.Launcher.Platform;

/// <summary>
/// Reads the MTA build from the file version of the client executable in an MTA folder.
/// </summary>
public sealed class MtaBuildProbe : IMtaBuildProbe
{
    /// <summary>
    /// Null when the folder holds no client or its version carries no build number.
    /// </summary>
    public Task<int?> GetBuildAsync(string installationPath, CancellationToken ct)
    {
        ct.ThrowIfCancellationRequested();
        var executable = string.IsNullOrWhiteSpace(installationPath) ? null : Path.Combine(installationPath, MtaClientSelection.ExecutableName);
        int? build = executable is not null && File.Exists(executable) ? FileVersionInfo.GetVersionInfo(executable).FilePrivatePart : null;
        return Task.FromResult(build is > 0 ? build : null);
    }
}
