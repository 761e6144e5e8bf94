/*
 * Declares contracts only, with no behavior: reading, writing and clearing a refresh token,
 * finding the registered MTA root, measuring free disk space, running an installer, reading an
 * installation's build and checking an install target.
 */
namespace Pridevio.Launcher.Platform;
public interface IRefreshTokenStore{Task<string?> ReadAsync(CancellationToken ct);Task WriteAsync(string refreshToken,CancellationToken ct);Task ClearAsync(CancellationToken ct);}
public interface IMtaRegistration{string? GetRegisteredRoot();}
public interface IDiskSpaceProbe{long GetAvailableBytes(string path);}
public interface IInstallerRunner{Task<int> RunAsync(string executable,string arguments,CancellationToken cancellationToken);}
public interface IMtaBuildProbe
{
    /// <summary>
    /// A nullable result lets implementations report that no build was found.
    /// </summary>
    Task<int?> GetBuildAsync(string installationPath, CancellationToken ct);
}
public interface IMtaInstallTargetVerifier
{
    Task<bool> IsTargetGuaranteedAsync(string targetDirectory, CancellationToken cancellationToken);
}
public enum PresenceMode{Normal,Connecting,Connected,ElsewhereOnline}
