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

    /// <summary>
    /// Joins the channel's queue and polls it at the interval the server asks for, reporting each
    /// state, until it reads READY, DIRECT or EXPIRED. A cancelled wait leaves the queue before the
    /// cancellation is passed on.
    /// </summary>
    public async Task<QueueResult> WaitForAdmissionAsync(string channelId, string accessToken,
        IProgress<QueueResult>? progress = null, CancellationToken ct = default)
    {
        var state = await api.JoinQueueAsync(channelId, accessToken, ct);
        try
        {
            while (true)
            {
                progress?.Report(state);
                if (state.State is "READY" or "DIRECT" or "EXPIRED")
                    return state;
                await Task.Delay(TimeSpan.FromMilliseconds(Math.Max(1000, state.PollAfterMs ?? 5000)), _clock, ct);
                state = await api.GetQueueAsync(channelId, accessToken, ct);
            }
        }
        catch (OperationCanceledException) when (ct.IsCancellationRequested)
        {
            await LeaveAsync(channelId, accessToken, CancellationToken.None);
            throw;
        }
    }

    public Task LeaveAsync(string channelId, string accessToken, CancellationToken ct = default) =>
        api.LeaveQueueAsync(channelId, accessToken, ct);
}
