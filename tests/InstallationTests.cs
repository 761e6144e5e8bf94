/*
 * Drives the install engine against a fake CDN, a dictionary from URL path to bytes, and one fake
 * that acts as installer runner, build probe, target verifier and disk probe. Publish and Package
 * put file content and manifests in that dictionary and return the descriptors the engine reads;
 * Plan and Request wrap them for product "p1", and Engine wires a coordinator to a downloader that
 * trusts only the test host. The tests cover a full install followed by a repairing verify,
 * refusals before anything is written, a tampered manifest and an uninstall that keeps a changed
 * file.
 */
using System.IO.Compression;
using System.Net;
using System.Text;
using System.Text.Json;
using Pridevio.Launcher.Platform;

namespace Pridevio.Launcher.Tests;

/// <summary>Installs, verifies and uninstalls a product through the platform engine, with the CDN answered in memory.</summary>
public sealed class InstallationTests : IDisposable
{
    private readonly TempFolder _folder = new();
    /// <summary>
    /// Keys are URL paths compared case-insensitively; a missing key answers 404.
    /// </summary>
    private readonly Dictionary<string, byte[]> _cdn = new(StringComparer.OrdinalIgnoreCase);
    /// <summary>
    /// A single mirror whose base matches the "/objects/" prefix under which Publish stores
    /// content.
    /// </summary>
    private readonly List<Mirror> _mirrors = [new("m1", "CDN", "https://cdn.test/objects", "BR", 1, 1)];
    private readonly FakeRunner _runner = new();
    private readonly StubHandler _handler;

    public InstallationTests()
    {
        _handler = new StubHandler(request => _cdn.TryGetValue(request.RequestUri!.AbsolutePath, out var bytes)
            ? StubHandler.Bytes(bytes) : new HttpResponseMessage(HttpStatusCode.NotFound));
    }

    public void Dispose() => _folder.Dispose();

    private sealed class FakeRunner : IInstallerRunner, IMtaBuildProbe, IMtaInstallTargetVerifier, IDiskSpaceProbe
    {
        public List<string> Calls { get; } = [];
        public int? Build { get; set; }
        /// <summary>
        /// Starts at long.MaxValue so the disk check passes unless a test lowers it.
        /// </summary>
        public long FreeBytes { get; set; } = long.MaxValue;
        public Task<int> RunAsync(string executable, string arguments, CancellationToken cancellationToken)
        {
            // Records "file-name arguments" so tests can check how the installer was called, then
            // reports build 22000 as if the install worked.
            Calls.Add(Path.GetFileName(executable) + " " + arguments);
            Build = 22000;
            return Task.FromResult(0);
        }
        /// <summary>
        /// Build is null until RunAsync runs, which the refusal test relies on when the installer
        /// is not allowed to run.
        /// </summary>
        public Task<int?> GetBuildAsync(string installationPath, CancellationToken ct) => Task.FromResult(Build);
        /// <summary>
        /// Always true, so target checks never block these tests.
        /// </summary>
        public Task<bool> IsTargetGuaranteedAsync(string targetDirectory, CancellationToken cancellationToken) => Task.FromResult(true);
        public long GetAvailableBytes(string path) => FreeBytes;
    }

    /// <summary>
    /// The hash and Size describe the uncompressed text, while StoredSize and the CDN bytes may be
    /// gzipped; 5000 'x' characters, for example, give Size 5000 and a much smaller StoredSize.
    /// </summary>
    private ManifestFile Publish(string path, string text, bool gzip = false)
    {
        var content = Encoding.UTF8.GetBytes(text);
        var stored = content;
        if (gzip)
        {
            using var packed = new MemoryStream();
            using (var zip = new GZipStream(packed, CompressionLevel.Optimal)) zip.Write(content);
            stored = packed.ToArray();
        }
        // The object is stored under its content hash, so identical texts share one CDN entry.
        var hash = TestData.Sha(content);
        _cdn["/objects/" + hash] = stored;
        return new ManifestFile(path, hash, content.Length, stored.Length, gzip ? "gzip" : "none");
    }

    private InstallPackage Package(string key, string kind, string target, string mode, params ManifestFile[] files)
    {
        // Web defaults give camelCase JSON; the package's release points at the stored bytes by
        // URL, hash and length, and only INSTALLER mode gets the "/S /D={dir}" argument template.
        var bytes = JsonSerializer.SerializeToUtf8Bytes(new PackageManifest(1, "1.0", new ManifestPackage(key, kind, target, mode), files),
            new JsonSerializerOptions(JsonSerializerDefaults.Web));
        var hash = TestData.Sha(bytes);
        _cdn["/manifests/" + key] = bytes;
        return new InstallPackage("id-" + key, key, kind, key, "", target, mode, mode == "INSTALLER" ? "/S /D={dir}" : null!, "1.7", 22000, true, true, false,
            new PackageRelease("rel-" + key, "1.0", 1, key, "", "STABLE", false, null, files.Length, files.Sum(f => f.Size), files.Sum(f => f.StoredSize),
                new ManifestReference(null, "https://cdn.test/manifests/" + key, hash, bytes.Length)));
    }

    /// <summary>
    /// Target, data and staging are subfolders of the temporary folder; installMta says whether the
    /// client installer may run.
    /// </summary>
    private InstallationRequest Request(bool installMta) => new("p1", _folder.Sub("mta"), _folder.Sub("data"), "", _folder.Sub("staging"),
        installMta, new HashSet<string>(), null, MtaCachePath.ForInstall);

    private (InstallationCoordinator Coordinator, InstalledManifestStore Store, SecureDownloader Downloader) Engine()
    {
        // "cdn.test" is the only trusted host and the host of every URL the stubs publish.
        var downloader = new SecureDownloader(new HttpClient(_handler), new TrustedDownloadPolicy(["cdn.test"]));
        var store = new InstalledManifestStore(_folder.Sub("data", "installed"));
        return (new InstallationCoordinator(downloader, new PackageInstaller(downloader), new MtaInstaller(downloader, _runner, _runner),
            store, _runner, _runner), store, downloader);
    }

    private InstallPlan Plan(params InstallPackage[] packages) =>
        new(null, "STABLE", true, new MtaRequirements("1.7", 22000, "id-mta"), packages, _mirrors, new InstallTotals(null, null, null), 1000);

    [Fact]
    public async Task InstallRunsTheMtaInstallerThenPlacesFilesAndAVerifyRepairsAChangedFile()
    {
        var mta = Package("mta", "MTA_CLIENT", "MTA_ROOT", "INSTALLER", Publish("setup/mtasa-1.7.exe", "installer"));
        var resources = Package("resources", "RESOURCES", "MTA_RESOURCES", "FILES",
            Publish("pridevio/meta.xml", "<meta/>"), Publish("pridevio/maps/city.map", new string('x', 5000), gzip: true));
        var (coordinator, store, _) = Engine();
        var stages = new List<string>();

        // Packages are passed in reverse order, yet the installer stage still comes before the
        // file stages.
        var summary = await coordinator.InstallAsync(Plan(resources, mta), Request(installMta: true), new SyncProgress<InstallationStage>(s => { lock (stages) stages.Add(s.Stage); }));

        var resourceRoot = MtaCachePath.ForInstall(_folder.Sub("mta"));
        // One call, with {dir} replaced by the target folder; the executable name differs from the
        // published file name.
        Assert.Equal($"mta-setup.exe /S /D={_folder.Sub("mta")}", Assert.Single(_runner.Calls));
        Assert.Equal(new string('x', 5000), File.ReadAllText(Path.Combine(resourceRoot, "pridevio", "maps", "city.map")));
        Assert.Equal("2 arquivos instalados", summary.Describe());
        // Download stages are dropped because how many are reported can vary; the rest must come
        // in this order.
        lock (stages) Assert.Equal(["disk-check", "verify", "mta-installer", "complete"], stages.Where(stage => stage != "download").Distinct());
        Assert.Equal("rel-resources", (await store.LoadAsync("p1", "resources"))!.Value.ReleaseId);
        // No temporary .part files may remain under the resource root.
        Assert.Empty(Directory.GetFiles(resourceRoot, "*.part", SearchOption.AllDirectories));

        File.WriteAllText(Path.Combine(resourceRoot, "pridevio", "meta.xml"), "<meta changed/>");
        // With installMta false the installer stays idle; the edited meta.xml is found and
        // restored, and the other file is only verified.
        var verify = await coordinator.InstallAsync(Plan(resources, mta), Request(installMta: false));

        Assert.Equal("<meta/>", File.ReadAllText(Path.Combine(resourceRoot, "pridevio", "meta.xml")));
        Assert.Equal("2 arquivos verificados, 1 atualizados", verify.Describe());
        Assert.Single(_runner.Calls);
    }

    [Fact]
    public async Task InstallRefusesWithoutRoomOrWithATooOldMtaBeforeWritingAnything()
    {
        var mta = Package("mta", "MTA_CLIENT", "MTA_ROOT", "INSTALLER", Publish("setup.exe", "installer"));
        var resources = Package("resources", "RESOURCES", "MTA_RESOURCES", "FILES", Publish("a.txt", "a"));
        var (coordinator, _, _) = Engine();

        // No build has been reported yet and the installer may not run, so the required build
        // 22000 is missing.
        var old = await Assert.ThrowsAsync<InstallationException>(() => coordinator.InstallAsync(Plan(resources, mta), Request(installMta: false)));
        _runner.FreeBytes = 1;
        // This plan has no client package, so only the single free byte can cause the refusal.
        var full = await Assert.ThrowsAsync<InstallationException>(() => coordinator.InstallAsync(Plan(resources), Request(installMta: true)));

        Assert.Equal("MTA_BUILD_TOO_OLD", old.Code);
        Assert.Equal("DISK_FULL", full.Code);
        // Both refusals happen before the target folder is created or the runner is called.
        Assert.False(Directory.Exists(_folder.Sub("mta")));
        Assert.Empty(_runner.Calls);
    }

    [Fact]
    public async Task AManifestThatDoesNotMatchItsPublishedHashIsRefused()
    {
        var resources = Package("resources", "RESOURCES", "MTA_RESOURCES", "FILES", Publish("a.txt", "a"));
        // Different bytes of the same length, so only the hash check can tell them apart.
        _cdn["/manifests/resources"] = Encoding.UTF8.GetBytes("{\"schema\":1}".PadRight(_cdn["/manifests/resources"].Length));
        var (coordinator, _, _) = Engine();

        var error = await Assert.ThrowsAsync<InvalidDataException>(() => coordinator.InstallAsync(Plan(resources), Request(installMta: true)));

        Assert.Equal("HASH_MISMATCH", InstallationErrors.CodeFor(error));
    }

    [Fact]
    public async Task UninstallRemovesTheProductsFilesButKeepsOneThePlayerChanged()
    {
        var resources = Package("resources", "RESOURCES", "MTA_RESOURCES", "FILES", Publish("pridevio/a.txt", "a"), Publish("pridevio/sub/b.txt", "b"));
        var (coordinator, store, downloader) = Engine();
        await coordinator.InstallAsync(Plan(resources), Request(installMta: true));
        var root = MtaCachePath.ForInstall(_folder.Sub("mta"));
        // The edit makes a.txt's content differ from its manifest hash.
        File.WriteAllText(Path.Combine(root, "pridevio", "a.txt"), "mine");

        var result = await ServerUninstaller.UninstallAsync("p1", store, new PackageInstaller(downloader));

        // The counts reflect b.txt removed and the edited a.txt kept; the emptied sub folder goes
        // too, and so does the stored record.
        Assert.Equal(new UninstallResult(1, 1), result);
        Assert.Equal("mine", File.ReadAllText(Path.Combine(root, "pridevio", "a.txt")));
        Assert.False(Directory.Exists(Path.Combine(root, "pridevio", "sub")));
        Assert.Null(await store.LoadAsync("p1", "resources"));
    }

    /// <summary>Reports on the caller's thread, so the list is complete when the install returns.</summary>
    private sealed class SyncProgress<T>(Action<T> report) : IProgress<T>
    {
        /// <summary>
        /// Reports run at once on the caller's thread, and the lock keeps two of them from running
        /// at the same time.
        /// </summary>
        public void Report(T value) { lock (this) report(value); }
    }
}
