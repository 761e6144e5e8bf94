/*
 * Holds the records passed around the launcher (install telemetry, login tokens, catalog fetch
 * results, install requests) plus a pause gate for downloads. The gate is one shared task that
 * callers await through WaitAsync; Pause swaps in a pending task and Resume completes it.
 */
namespace Pridevio.Launcher.Platform;

public sealed record InstallTelemetry(
    string InstallId, string LauncherVersion, string OsVersion, string ProductId, string ReleaseId,
    string Stage, string Outcome, string? ErrorCode, string? Message,
    long? Bytes, long? DurationMs);

public sealed record AuthenticationResponse(string Token, string RefreshToken, bool TwoFactorRequired)
{
    /// <summary>
    /// Masks both tokens so that logging the record shows only the two-factor flag.
    /// </summary>
    public override string ToString() =>
        $"AuthenticationResponse {{ Token = [redacted], RefreshToken = [redacted], TwoFactorRequired = {TwoFactorRequired} }}";
}

public sealed record CatalogResult(Catalog? Catalog, string? ETag, bool NotModified);

public sealed class DownloadControl
{
    private readonly object _sync = new();
    /// <summary>
    /// Starts completed, so WaitAsync returns at once until Pause is called.
    /// </summary>
    private TaskCompletionSource _resumed = Completed();

    public bool IsPaused { get { lock (_sync) return !_resumed.Task.IsCompleted; } }

    /// <summary>
    /// Swaps only when the current task is completed, so repeated Pause calls keep one pending task
    /// and a single Resume releases every waiter.
    /// </summary>
    public void Pause() { lock (_sync) { if (_resumed.Task.IsCompleted) _resumed = new(TaskCreationOptions.RunContinuationsAsynchronously); } }
    public void Resume() { lock (_sync) _resumed.TrySetResult(); }
    /// <summary>
    /// Cancelling ends only this caller's wait; the pause stays in effect.
    /// </summary>
    public Task WaitAsync(CancellationToken ct) { lock (_sync) return _resumed.Task.WaitAsync(ct); }
    private static TaskCompletionSource Completed() { var tcs = new TaskCompletionSource(TaskCreationOptions.RunContinuationsAsynchronously); tcs.SetResult(); return tcs; }
}

public sealed record InstallationRequest(
    string ProductId,
    string MtaRoot,
    string LauncherDataRoot,
    string GtaRoot,
    string StagingRoot,
    bool InstallMta,
    IReadOnlySet<string> OptionalPackages,
    string? ResourceRoot = null,
    Func<string, string?>? ResourceRootResolver = null,
    bool RequireGtaForMtaInstall = false);
