/*
 * Exercises the launcher's platform rules and download pieces through their public static methods
 * and small classes. It covers presence and maintenance text for the action bar, install error
 * codes and messages, manifest path and hash checks, mirror fallback with resume, game client and
 * cache path selection, transfer metering and the pause gate. Each fact builds its inputs in
 * memory, in a TempFolder or on a FakeTimeProvider, and calls the code under test directly. It
 * then asserts on returned values, thrown exception types, recorded HTTP requests or files left on
 * disk. No fact depends on another's state.
 */
using System.Net;
using System.Net.Http.Headers;
using System.Text;
using Microsoft.Extensions.Time.Testing;
using Pridevio.Launcher.Platform;

namespace Pridevio.Launcher.Tests;

public sealed class PlatformRulesTests
{
    /// <summary>
    /// Shared fixture for the presence cases: an online presence in channel "ch1" whose display
    /// name "Alpha" appears in the expected ElsewhereOnline sentence.
    /// </summary>
    private static readonly Presence OnlineInP1 = new(true, new PresenceChannel("ch1", "P1", "alpha", "1", "Alpha"));

    [Fact]
    public void PresenceReadsConnectedHereGraceAfterCloseAndAnotherComputer()
    {
        // With the launcher running (true), only the third argument changes between these two
        // cases: "p1" yields Connected and "p2" yields Connecting.
        Assert.Equal(PresenceMode.Connected, ActionBarState.Evaluate(true, OnlineInP1, "p1"));
        Assert.Equal(PresenceMode.Connecting, ActionBarState.Evaluate(true, OnlineInP1, "p2"));
        // With the launcher closed (false), a 30 s gap still reads Normal but 91 s reads
        // ElsewhereOnline, so the grace window after closing ends somewhere between those two
        // values.
        Assert.Equal(PresenceMode.Normal, ActionBarState.Evaluate(false, OnlineInP1, "p1", TimeSpan.FromSeconds(30)));
        Assert.Equal(PresenceMode.ElsewhereOnline, ActionBarState.Evaluate(false, OnlineInP1, "p1", TimeSpan.FromSeconds(91)));
        // A null presence reads Normal.
        Assert.Equal(PresenceMode.Normal, ActionBarState.Evaluate(false, null, "p1"));
        Assert.Equal("Sua conta está conectada em Alpha em outro computador", ActionBarState.DescribePresence(PresenceMode.ElsewhereOnline, OnlineInP1));
        // A whitespace first argument and a padded " 2 " second argument produce "Servidor 2", so
        // blank input and surrounding spaces do not reach the text.
        Assert.Equal("Servidor 2", ActionBarState.ChannelName(" ", " 2 "));
    }

    [Fact]
    public void MaintenanceTextEndsInPunctuationAndGivesTheReturnTime()
    {
        var now = DateTimeOffset.Parse("2026-12-13T12:00:00Z");
        // With no maintenance info, the fixed default sentence is returned.
        Assert.Equal("Estamos em manutenção.", ActionBarState.DescribeMaintenance(null, now, TimeZoneInfo.Utc));
        // A message without final punctuation gets a period added; 12:00 UTC plus 2.5 h shows as
        // just 14:30 because it falls on the same day in the given zone.
        Assert.Equal("Voltamos. Previsão de retorno: 14:30", ActionBarState.DescribeMaintenance(new("Voltamos", now.AddHours(2.5)), now, TimeZoneInfo.Utc));
        // 12:00 plus 14 h crosses midnight to 02:00, so the day and month are added, and the
        // existing "!" is kept without another period.
        Assert.Equal("Voltamos! Previsão de retorno: 14/12, 02:00", ActionBarState.DescribeMaintenance(new("Voltamos!", now.AddHours(14)), now, TimeZoneInfo.Utc));
        // A return time one minute in the past replaces the forecast with "Voltamos em instantes",
        // and the message's own period is not doubled.
        Assert.Equal("Voltamos. Voltamos em instantes", ActionBarState.DescribeMaintenance(new("Voltamos.", now.AddMinutes(-1)), now, TimeZoneInfo.Utc));
    }

    [Fact]
    public void InstallationErrorsGiveStableCodesAndPlayerText()
    {
        // The hash failure sits as the inner exception of an IOException, so CodeFor must look
        // past the outer exception to report HASH_MISMATCH.
        var hash = new IOException("x", new InvalidDataException("Hash do arquivo divergente."));
        Assert.Equal("HASH_MISMATCH", InstallationErrors.CodeFor(hash));
        // This IOException carries an HResult and a message that says nothing about hashes, so
        // DISK_FULL is expected from the HResult alone.
        Assert.Equal("DISK_FULL", InstallationErrors.CodeFor(new IOException("cheio", unchecked((int)0x80070070))));
        Assert.Equal("NETWORK", InstallationErrors.CodeFor(new HttpRequestException()));
        // An InstallationException keeps its own code exactly as given.
        Assert.Equal("MTA_INSTALLER_EXIT_2", InstallationErrors.CodeFor(new InstallationException("MTA_INSTALLER_EXIT_2", "x")));
        Assert.StartsWith("O instalador do MTA", InstallationErrors.MessageFor(new InstallationException("MTA_INSTALLER_EXIT_2", "x")));
        // MessageFor takes the quoted file path from the IO message and reports its folder,
        // C:/Games from 'C:/Games/x.dll', in the player text.
        Assert.Equal("Falha ao gravar em C:/Games. Verifique o disco e o antivírus.",
            InstallationErrors.MessageFor(new IOException("Acesso a 'C:/Games/x.dll' falhou")));
        // Any exception type not matched above falls back to INSTALL_FAILED.
        Assert.Equal("INSTALL_FAILED", InstallationErrors.CodeFor(new InvalidOperationException("outro")));
    }

    [Fact]
    public void ManifestPathsStayInsideTheRootAndManifestsAreVerifiedBeforeParsing()
    {
        using var folder = new TempFolder();
        // A backslash-separated relative path is joined under the root. Every entry in the list
        // that follows throws: parent escapes, rooted paths, a drive path, an empty segment, the
        // empty string and a dot segment.
        Assert.Equal(folder.Sub("a", "b.txt"), ManifestValidation.ResolveDestination(folder.Path, "a\\b.txt"));
        foreach (var bad in new[] { "../x", "a/../../x", "/etc/passwd", "C:\\x", "a//b", "", "a/./b" })
            Assert.Throws<InvalidDataException>(() => ManifestValidation.ResolveDestination(folder.Path, bad));

        // A minimal manifest with one file entry whose sha256 is 64 hex digits.
        var bytes = Encoding.UTF8.GetBytes("{\"schema\":1,\"files\":[{\"path\":\"a\",\"sha256\":\"" + new string('a', 64) + "\",\"size\":1,\"storedSize\":1,\"codec\":\"none\"}]}");
        // The expected hash is passed in uppercase, so the comparison ignores hex case. The length
        // is exact, and the first file's Size of 1 shows the JSON was parsed after verification.
        Assert.Equal(1, ManifestValidation.ParseVerified(bytes, TestData.Sha(bytes).ToUpperInvariant(), bytes.Length).Files![0].Size);
        Assert.StartsWith("Hash", Assert.Throws<InvalidDataException>(() => ManifestValidation.ParseVerified(bytes, new string('b', 64), bytes.Length)).Message);
        // A length one byte too large fails with the same "Hash" message as a wrong digest.
        Assert.StartsWith("Hash", Assert.Throws<InvalidDataException>(() => ManifestValidation.ParseVerified(bytes, TestData.Sha(bytes), bytes.Length + 1)).Message);
        // Sixty-four characters are not enough: each must also be a hex digit.
        Assert.False(ManifestValidation.IsSha256(new string('g', 64)));

        Directory.CreateDirectory(folder.Sub("real"));
        // The link points at a real directory inside the root, so only the link itself makes the
        // first path invalid.
        Directory.CreateSymbolicLink(folder.Sub("link"), folder.Sub("real"));
        Assert.Throws<InvalidDataException>(() => ManifestValidation.RejectExistingLinks(folder.Path, folder.Sub("link", "x.txt")));
        // The same file name under the real directory passes without throwing.
        ManifestValidation.RejectExistingLinks(folder.Path, folder.Sub("real", "x.txt"));
    }

    [Fact]
    public async Task DownloadsFallBackToTheNextMirrorResumeAPartAndRefuseBadContent()
    {
        using var folder = new TempFolder();
        var content = Encoding.UTF8.GetBytes("0123456789");
        var hash = TestData.Sha(content);
        // down.test answers 503 and bad.test answers ten wrong bytes. Any other host serves the
        // content from the Range start, returning 206 with a Content-Range header when resuming.
        var handler = new StubHandler(request =>
        {
            if (request.RequestUri!.Host == "down.test") return new HttpResponseMessage(HttpStatusCode.ServiceUnavailable);
            if (request.RequestUri.Host == "bad.test") return StubHandler.Bytes(Encoding.UTF8.GetBytes("9999999999"));
            var from = (int)(request.Headers.Range?.Ranges.First().From ?? 0);
            var response = StubHandler.Bytes(content[from..], from > 0 ? HttpStatusCode.PartialContent : HttpStatusCode.OK);
            if (from > 0) response.Content.Headers.ContentRange = new ContentRangeHeaderValue(from, content.Length - 1, content.Length);
            return response;
        });
        using var downloader = new SecureDownloader(new HttpClient(handler), new TrustedDownloadPolicy(["down.test", "cdn.test", "bad.test"]));
        var file = new ManifestFile("dir/file.bin", hash, content.Length, content.Length);
        Directory.CreateDirectory(folder.Sub("dir"));
        // A .part file holding the first 4 bytes is placed next to the target, so the download is
        // expected to resume at offset 4.
        File.WriteAllBytes(folder.Sub("dir", "file.bin.part"), content[..4]);

        // The mirrors are listed cdn first but carry 2 and 1 as their fifth value; the request
        // order asserted below shows the one carrying 1 is tried first, and after its 503 the
        // downloader moves to the next.
        await downloader.DownloadAsync(file, folder.Path, [new("b", "B", "https://cdn.test/o", null, 2, null), new("a", "A", "https://down.test/o", null, 1, null)]);

        Assert.Equal(content, File.ReadAllBytes(folder.Sub("dir", "file.bin")));
        Assert.Equal(["down.test", "cdn.test"], handler.Requests.Select(r => r.RequestUri!.Host));
        // The object URL is the mirror base followed by the file's hash as the last segment.
        Assert.Equal("/o/" + hash, handler.Requests[1].RequestUri!.AbsolutePath);
        Assert.Equal(4, handler.Requests[1].Headers.Range!.Ranges.First().From);
        // The part file is gone once the full file is in place.
        Assert.False(File.Exists(folder.Sub("dir", "file.bin.part")));

        // bad.test returns bytes of the right length but the wrong content. This maps to
        // HASH_MISMATCH, and only "dir" remains afterwards, so neither other.bin nor its part file
        // is left behind.
        var error = await Assert.ThrowsAsync<IOException>(() => downloader.DownloadAsync(file with { Path = "other.bin" }, folder.Path, [new("c", "C", "https://bad.test/o", null, 1, null)]));
        Assert.Equal("HASH_MISMATCH", InstallationErrors.CodeFor(error));
        Assert.Equal(["dir"], Directory.GetFileSystemEntries(folder.Path).Select(Path.GetFileName));
    }

    [Fact]
    public void TheMtaClientIsChosenInPriorityOrderAndItsCacheUnderResources()
    {
        var present = new HashSet<string> { Path.Combine("/reg", MtaClientSelection.ExecutableName), Path.Combine("/def", MtaClientSelection.ExecutableName), "/MTA San Andreas 1.7/Multi Theft Auto.exe", "/MTA 1.6/Multi Theft Auto.exe" };
        // The explicit path is missing, so the quoted registry folder is unquoted and its
        // executable wins over the default folder.
        Assert.Equal(Path.Combine("/reg", MtaClientSelection.ExecutableName), MtaClientSelection.Choose("/missing/Multi Theft Auto.exe", ["\"/reg\""], ["/def"], null, present.Contains));
        // A null registry entry is skipped and the default folder is used.
        Assert.Equal(Path.Combine("/def", MtaClientSelection.ExecutableName), MtaClientSelection.Choose(null, [null], ["/def"], null, present.Contains));
        Assert.Equal("/MTA San Andreas 1.7/Multi Theft Auto.exe", MtaClientSelection.Choose(null, [], [], "/MTA San Andreas 1.7/Multi Theft Auto.exe", present.Contains));
        // This path is in the present set yet Choose returns null, so that argument must pass a
        // check beyond existence.
        Assert.Null(MtaClientSelection.Choose(null, [], [], "/MTA 1.6/Multi Theft Auto.exe", present.Contains));

        // A trailing slash is dropped and "resources" appended.
        Assert.Equal(Path.Combine("/cache", "resources"), MtaCachePath.Resolve("/cache/"));
        // A path already ending in Resources is returned unchanged, whatever the case of that last
        // segment.
        Assert.Equal("/cache/Resources", MtaCachePath.Resolve("/cache/Resources"));
        Assert.Null(MtaCachePath.Resolve("relative/cache"));
        Assert.Equal(Path.Combine("/games/mta", "mods", "deathmatch", "resources"), MtaCachePath.ForInstall("/games/mta"));

        // A registered MTA root counts only when absolute and holding MTA/core.dll.
        var core = Path.Combine("/games/mta", "MTA", "core.dll");
        // The trailing slash may survive validation, hence the TrimEnd before comparing.
        Assert.Equal("/games/mta", MtaInstallRoot.Validate("/games/mta/", path => path == core)?.TrimEnd('/'));
        Assert.Null(MtaInstallRoot.Validate("/games/empty", path => path == core));
        Assert.Null(MtaInstallRoot.Validate("games/mta", _ => true));
    }

    [Fact]
    public void TransferMeterSumsFilesAndEstimatesFromNewBytesOnly()
    {
        var clock = new FakeTimeProvider();
        TransferSnapshot? last = null;
        var meter = new TransferMeter(1000, new InlineProgress(s => last = s), clock);
        var a = meter.ForFile("a");
        // File a reports cumulative totals of 100 and then 300, two fake seconds apart, and b then
        // reports 100. The sum 300 + 100 = 400 shows the reports are per-file totals. The rate of
        // 100 B/s equals a's 200 new bytes over 2 s, so first reports are not counted as speed.
        // Remaining time is (1000 − 400) / 100 = 6 s.
        a.Report(100);
        clock.Advance(TimeSpan.FromSeconds(2));
        a.Report(300);
        meter.ForFile("b").Report(100);

        Assert.Equal(400, last!.BytesDownloaded);
        Assert.Equal(100, last.BytesPerSecond);
        Assert.Equal(TimeSpan.FromSeconds(6), last.Remaining);
    }

    [Fact]
    public async Task DownloadControlHoldsWaitersUntilResumed()
    {
        var control = new DownloadControl();
        // An unpaused control lets the waiter through at once.
        await control.WaitAsync(default);
        control.Pause();
        // Pausing twice is followed by a single Resume that releases the waiter, so pauses are not
        // counted.
        control.Pause();
        var waiting = control.WaitAsync(default);

        Assert.True(control.IsPaused);
        Assert.False(waiting.IsCompleted);
        control.Resume();
        await waiting;
        Assert.False(control.IsPaused);
    }

    /// <summary>
    /// Calls the callback on the reporting thread at once, unlike Progress&lt;T&gt;, so the
    /// snapshot is set before the asserts run.
    /// </summary>
    private sealed class InlineProgress(Action<TransferSnapshot> report) : IProgress<TransferSnapshot>
    {
        public void Report(TransferSnapshot value) => report(value);
    }
}
