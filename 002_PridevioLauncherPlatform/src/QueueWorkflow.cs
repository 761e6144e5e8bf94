using System;
using System.Threading;
using System.Threading.Tasks;

namespace Pridevio.Launcher.Platform;

public sealed class QueueWorkflow(LauncherApiClient api, TimeProvider? timeProvider = null)
{
    /// <summary>
    /// The clock is injectable so time-dependent behaviour can be tested.
    /// </summary>
    private readonly TimeProvider _clock = timeProvider ?? TimeProvider.System;

    public Task LeaveAsync(string channelId, string accessToken, CancellationToken ct = default) =>
        api.LeaveQueueAsync(channelId, accessToken, ct);
}
