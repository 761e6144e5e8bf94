/*
 * Tests the queue workflow, update staging and telemetry sending against a StubHandler. The queue
 * test advances a FakeTimeProvider in small steps until admission, then checks the ticket with
 * QueueConnectionPolicy. The cancel test expects a DELETE for the channel after cancelling. The
 * update test stages an installer only when its hash and HTTPS URL hold, and the telemetry test
 * checks local validation and the dropped free text.
 */
using System.Net;
using System.Text;
using Microsoft.Extensions.Time.Testing;
using Pridevio.Launcher.Platform;

namespace Pridevio.Launcher.Tests;

public sealed class QueueAndUpdateTests
{
    /// <summary>
    /// A READY payload whose ticket expires at the given time and whose connect host and port agree
    /// with its uri; the later port change to 22004 must fail validation.
    /// </summary>
    private static object Ready(DateTimeOffset expires) => new
    {
        channelId = "ch1", state = "READY", position = 0,
        ticket = new { id = "t1", expiresAt = expires },
        connect = new { host = "play.pridevio.test", port = 22003, uri = "mtasa://play.pridevio.test:22003" },
    };

    [Fact]
    public async Task TheQueueIsPolledOnTheClockUntilReadyAndTheTicketGivesTheServerAddress()
    {
        var clock = new FakeTimeProvider(DateTimeOffset.Parse("2026-12-13T12:00:00Z"));
        var polls = 0;
        // The POST join answers position 3. The first GET poll answers 1 and every later poll
        // answers READY, and each QUEUED reply asks for 2000 ms before the next poll.
        var handler = new StubHandler(request => request.Method == HttpMethod.Post
            ? StubHandler.Json(new { channelId = "ch1", state = "QUEUED", position = 3, pollAfterMs = 2000 })
            : ++polls == 1 ? StubHandler.Json(new { channelId = "ch1", state = "QUEUED", position = 1, pollAfterMs = 2000 })
            : StubHandler.Json(Ready(clock.GetUtcNow().AddMinutes(1))));
        using var api = new LauncherApiClient(new Uri("https://api.test/"), handler);
        var positions = new List<int?>();

        var wait = new QueueWorkflow(api, clock).WaitForAdmissionAsync("ch1", "access", new SyncProgress(s => positions.Add(s.Position)));
        var start = clock.GetUtcNow();
        // Fake time advances in 100 ms steps, with a short real delay between steps so the
        // workflow's clock-based waits can fire and its continuations run.
        while (!wait.IsCompleted)
        {
            clock.Advance(TimeSpan.FromMilliseconds(100));
            await Task.Delay(2);
        }
        // Two polls, each after the 2 s the server asked for, measured on the injected clock.
        Assert.InRange(clock.GetUtcNow() - start, TimeSpan.FromSeconds(4), TimeSpan.FromSeconds(6));
        var ready = await wait;
        var endpoint = QueueConnectionPolicy.Validate(ready, clock.GetUtcNow());

        // Positions from the join, the poll and the ready reply are all reported, ending in 0.
        Assert.Equal([3, 1, 0], positions);
        Assert.Equal(("play.pridevio.test", 22003), (endpoint.Host, endpoint.Port));
        // The first poll carries the access token as a bearer header.
        Assert.Equal("Bearer access", handler.Requests[1].Headers.Authorization!.ToString());
        // Two minutes later is past the ticket's one-minute expiry, so validation throws.
        Assert.Throws<InvalidDataException>(() => QueueConnectionPolicy.Validate(ready, clock.GetUtcNow().AddMinutes(2)));
        Assert.Throws<InvalidDataException>(() => QueueConnectionPolicy.Validate(ready with { Connect = ready.Connect! with { Port = 22004 } }, clock.GetUtcNow()));
        Assert.Throws<InvalidDataException>(() => QueueConnectionPolicy.Validate(ready with { State = "QUEUED" }, clock.GetUtcNow()));
    }

    [Fact]
    public async Task CancellingTheWaitLeavesTheQueue()
    {
        var clock = new FakeTimeProvider();
        var handler = new StubHandler(_ => StubHandler.Json(new { channelId = "ch1", state = "QUEUED", position = 5, pollAfterMs = 5000 }));
        using var api = new LauncherApiClient(new Uri("https://api.test/"), handler);
        using var cancel = new CancellationTokenSource();

        var wait = new QueueWorkflow(api, clock).WaitForAdmissionAsync("ch1", "access", null, cancel.Token);
        while (handler.Requests.Count == 0) await Task.Delay(5);
        cancel.Cancel();

        await Assert.ThrowsAnyAsync<OperationCanceledException>(() => wait);
        // The last request leaves the queue for that channel.
        Assert.Equal(HttpMethod.Delete, handler.Requests[^1].Method);
        Assert.Equal("/launcher/queue/ch1", handler.Requests[^1].RequestUri!.AbsolutePath);
    }

    [Fact]
    public async Task AnUpdateIsStagedOnlyWhenItsHashMatches()
    {
        var installer = Encoding.UTF8.GetBytes("launcher installer");
        using var folder = new TempFolder();
        using var downloader = new SecureDownloader(new HttpClient(new StubHandler(_ => StubHandler.Bytes(installer))), new TrustedDownloadPolicy(["downloads.test"]));
        var good = new UpdateFile("PridevioSetup.exe", "EXE", "https://downloads.test/PridevioSetup.exe", TestData.Sha(installer), installer.Length);

        var staged = await downloader.StageUpdateAsync(good, folder.Path);
        // The zero hash fails, and the final check finds only the good staged file, so nothing
        // from the failed attempt is kept.
        await Assert.ThrowsAsync<InvalidDataException>(() => downloader.StageUpdateAsync(good with { Name = "Other.exe", Sha256 = new string('0', 64) }, folder.Path));
        // A plain HTTP URL is refused even on a trusted host.
        await Assert.ThrowsAsync<InvalidDataException>(() => downloader.StageUpdateAsync(good with { Url = "http://downloads.test/x.exe" }, folder.Path));

        Assert.Equal(installer, File.ReadAllBytes(staged));
        Assert.Equal([staged], Directory.GetFiles(folder.Path));
    }

    [Fact]
    public async Task TelemetryIsCheckedLocallyAndSentWithoutItsFreeText()
    {
        var handler = new StubHandler(_ => StubHandler.Json(new { }));
        using var api = new LauncherApiClient(new Uri("https://api.test/"), handler);
        // The report includes a user folder path as free text, which must not be sent.
        var report = new InstallTelemetry(Guid.NewGuid().ToString(), "1.0.0", "Windows", "p1", "r1", "download", "FAILURE", "HASH_MISMATCH", "C:\\Users\\joao", 10, 5);

        await api.SendTelemetryAsync(report);
        await Assert.ThrowsAsync<ArgumentException>(() => api.SendTelemetryAsync(report with { Stage = "other" }));
        await Assert.ThrowsAsync<ArgumentException>(() => api.SendTelemetryAsync(report with { InstallId = "not-a-guid" }));
        await Assert.ThrowsAsync<ArgumentException>(() => api.SendTelemetryAsync(report with { ErrorCode = "bad code!" }));

        // Only the valid report reached the handler, so the three invalid ones were rejected
        // before any request.
        Assert.Single(handler.Requests);
        // The message field goes out as null although a value was given.
        Assert.Contains("\"message\":null", handler.Bodies[0]);
        Assert.Contains("\"errorCode\":\"HASH_MISMATCH\"", handler.Bodies[0]);
    }

    private sealed class SyncProgress(Action<QueueResult> report) : IProgress<QueueResult>
    {
        public void Report(QueueResult value) => report(value);
    }
}
