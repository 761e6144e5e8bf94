/*
 * Installs a product from a published plan and a user request, one install at a time per process.
 * Each selected package's manifest is fetched, checked against its hash, size and plan entry, and
 * kept with its raw bytes. The code then decides whether the MTA client must be installed, builds
 * per-package file plans and checks free space on each volume. Packages install in order, with the
 * MTA client first. Obsolete files are then removed against the stored inventory and each manifest
 * is saved. `request` is rebuilt with `with` whenever the MTA root moves, so later `TargetRoot`
 * calls see the new folders.
 */
using System.IO;

namespace Pridevio.Launcher.Platform;

public sealed class InstallationCoordinator(SecureDownloader downloader, PackageInstaller files, MtaInstaller mta, InstalledManifestStore store, IDiskSpaceProbe disk, IMtaBuildProbe builds, IMtaRegistration? registration = null)
{
    /// <summary>
    /// Static, so it is shared by every coordinator instance and not just this one.
    /// </summary>
    static readonly SemaphoreSlim InstallGate = new(1, 1);

    public async Task<InstallSummary> InstallAsync(InstallPlan plan, InstallationRequest request, IProgress<InstallationStage>? progress = null, DownloadControl? control = null, CancellationToken ct = default, TransferMeter? meter = null)
    {
        // If `ct` is cancelled while waiting, this throws before the `try`, so `Release` only runs
        // after a successful wait.
        await InstallGate.WaitAsync(ct);
        try { return await InstallCoreAsync(plan, request, progress, control, ct, meter); }
        finally { InstallGate.Release(); }
    }

    async Task<InstallSummary> InstallCoreAsync(InstallPlan plan, InstallationRequest request, IProgress<InstallationStage>? progress, DownloadControl? control, CancellationToken ct, TransferMeter? meter)
    {
        // `Available` must be exactly true, so null counts as unavailable, and a negative disk
        // requirement is rejected.
        if (plan.Available != true || plan.Packages is null || plan.Mirrors is null ||
            plan.DiskRequiredBytes is null or < 0)
            throw new InvalidDataException("O plano de instalação não está disponível.");
        // Required packages are always taken; optional ones only when their key is in
        // `request.OptionalPackages`.
        var selected = plan.Packages.Where(p => p.IsRequired == true ||
            p.Key is not null && request.OptionalPackages.Contains(p.Key)).ToArray();
        // This check is what makes the later `!` on `Release`, `Manifest`, `Key` and `Release.Id`
        // hold for every selected package.
        if (selected.Any(p => p.Release?.Manifest is null ||
            string.IsNullOrWhiteSpace(p.Id) || string.IsNullOrWhiteSpace(p.Key) ||
            string.IsNullOrWhiteSpace(p.Release.Id)))
            throw new InvalidDataException("Um pacote selecionado não possui release publicada.");
        // A registered MTA location overrides the folder in the request, and the resource root is
        // then derived from whichever root won.
        var registeredRoot = registration?.GetRegisteredRoot();
        if (registeredRoot is not null) request = request with { MtaRoot = registeredRoot };
        if (request.ResourceRootResolver is { } resolveResourceRoot)
            request = request with { ResourceRoot = resolveResourceRoot(request.MtaRoot) };
        // Install the MTA client before other files.
        selected = [.. selected.OrderBy(p => p.Kind == "MTA_CLIENT" ? 0 : 1)];
        progress?.Report(new("disk-check"));
        // Raw manifest bytes are kept alongside the parsed form so they can be saved to the store
        // unchanged at the end.
        var manifests = new List<(InstallPackage Package, PackageManifest Manifest, byte[] Bytes)>();
        foreach (var package in selected)
        {
            ct.ThrowIfCancellationRequested();
            var reference = package.Release!.Manifest!;
            var bytes = await downloader.FetchManifestBytesAsync(reference, ct);
            // Parsing is tied to the published SHA-256 and size; `Size!.Value` throws if the
            // reference carries no size.
            var manifest = ManifestValidation.ParseVerified(bytes,
                reference.Sha256, reference.Size!.Value);
            // All four identity fields must match ordinally, so a valid manifest published for a
            // different package or destination is refused.
            if (!string.Equals(manifest.Package?.Key, package.Key, StringComparison.Ordinal) ||
                !string.Equals(manifest.Package?.Kind, package.Kind, StringComparison.Ordinal) ||
                !string.Equals(manifest.Package?.Target, package.Target, StringComparison.Ordinal) ||
                !string.Equals(manifest.Package?.InstallMode, package.InstallMode, StringComparison.Ordinal))
                throw new InvalidDataException("O manifesto não corresponde ao pacote publicado.");
            manifests.Add((package, manifest, bytes));
        }
        var effectiveMtaRoot = request.MtaRoot;
        // The build is probed before anything is installed and is compared below to decide whether
        // the MTA installer runs.
        var preBuild = await builds.GetBuildAsync(effectiveMtaRoot, ct);
        // The plan-wide minimum wins, and the MTA package's own `MinMtaBuild` is the fallback.
        var minimum = plan.Mta?.MinBuild ??
            selected.FirstOrDefault(p => p.Kind == "MTA_CLIENT")?.MinMtaBuild;
        var mtaSelected = selected.Any(p => p.Kind == "MTA_CLIENT");
        // Both values must be known. For example, a minimum of 21000 with a detected 20950 is
        // incompatible, and with no minimum the client is never treated as compatible.
        var compatible = minimum is { } required && preBuild is { } actual && actual >= required;
        // A registered install whose build cannot be read is an error rather than a reason to
        // reinstall over it.
        if (mtaSelected && registeredRoot is not null && preBuild is null)
            throw new InstallationException("MTA_BUILD_UNKNOWN", "Não foi possível identificar a build do MTA registrado.");
        if (mtaSelected && !compatible && !request.InstallMta)
            throw new InstallationException("MTA_BUILD_TOO_OLD",
                "A instalação do MTA não atende à build mínima.");
        var installingMta = mtaSelected && !compatible;
        if (installingMta && request.RequireGtaForMtaInstall &&
            string.IsNullOrWhiteSpace(request.GtaRoot))
            throw new InstallationException("GTA_NOT_FOUND",
                "O GTA San Andreas é necessário para jogar. Instale o jogo original e tente de novo.");
        // Keyed by volume root without regard to case; the value holds the last path seen on that
        // volume and the running byte total.
        var requiredByVolume = new Dictionary<string, (string Root, long Bytes)>(StringComparer.OrdinalIgnoreCase);
        var downloadTotal = 0L;
        var pendingByPackage = new Dictionary<string, (PendingFiles Plan, string Root)>(StringComparer.Ordinal);
        void Reserve(string path, long bytes)
        {
            if (bytes < 0) throw new InvalidDataException("Tamanho de pacote inválido.");
            // For example, "C:\Games\MTA" gives "C:\"; the full path is resolved first so relative
            // paths map to a real drive.
            var volume = Path.GetPathRoot(Path.GetFullPath(path)) ?? throw new InvalidDataException("Unidade inválida.");
            var current = requiredByVolume.TryGetValue(volume, out var item) ? item.Bytes : 0;
            // `checked` turns an overflowing total into an `OverflowException` instead of a
            // wrapped negative size.
            requiredByVolume[volume] = (path, checked(current + bytes));
        }
        // Only FILES packages are verified, so the denominator sums their manifest file sizes.
        var verificationTotal = manifests.Where(item => item.Package.InstallMode == "FILES")
            .Sum(item => item.Manifest.Files?.Sum(f => f.Size) ?? 0);
        var verified = 0L;
        var verifyTotal = verificationTotal;
        var lastPercent = -1;
        // Uses Interlocked on `verified` and `lastPercent` and reports only when the whole percent
        // changes. For example, with 200 bytes total, 3 bytes gives 1% and the next 1 byte gives
        // 2%.
        void ReportVerify(long bytes)
        {
            var current = Interlocked.Add(ref verified, bytes);
            var percent = verifyTotal <= 0 ? 100 : (int)Math.Min(100, current * 100L / verifyTotal);
            if (Interlocked.Exchange(ref lastPercent, percent) != percent)
                progress?.Report(new("verify", null, 0, 0, Math.Min(current, verifyTotal), verifyTotal));
        }
        var filesChecked = 0;
        var filesFixed = 0;
        foreach (var (package, manifest, _) in manifests)
        {
            if (package.InstallMode == "FILES")
            {
                var root = TargetRoot(package, request);
                var pending = await PackageInstaller.PendingAsync(manifest, root, 4, ReportVerify, ct);
                pendingByPackage[package.Key!] = (pending, root);
                filesChecked += manifest.Files?.Count ?? 0;
                filesFixed += pending.Files.Count;
                downloadTotal += pending.DownloadBytes;
                // Install and download bytes are reserved together on the target's volume.
                Reserve(root, pending.InstallBytes + pending.DownloadBytes);
            }
            else if (installingMta)
            {
                // The installer package reserves the plan's whole disk requirement minus what
                // FILES packages declare, floored at zero. For example, 5 GB minus 3 GB leaves 2
                // GB, plus the stored size of the installer files.
                var otherFiles = selected.Where(p => p.InstallMode == "FILES")
                    .Sum(p => p.Release?.TotalSize ?? 0);
                var reserve = Math.Max(0, plan.DiskRequiredBytes!.Value - otherFiles);
                Reserve(effectiveMtaRoot, reserve + (manifest.Files?.Sum(f => f.StoredSize) ?? 0));
                downloadTotal += manifest.Files?.Sum(f => f.StoredSize) ?? 0;
            }
        }
        meter?.SetTotal(downloadTotal);
        // Each volume is checked once against its summed requirement; the message converts bytes
        // to GB with one decimal.
        foreach (var (root, bytes) in requiredByVolume.Values)
        {
            var available = disk.GetAvailableBytes(root);
            if (available < bytes)
                throw new InstallationException("DISK_FULL",
                    $"Faltam {(bytes - available) / 1024.0 / 1024 / 1024:N1} GB livres na unidade {Path.GetPathRoot(Path.GetFullPath(root))?.TrimEnd('\\')}: são necessários {bytes / 1024.0 / 1024 / 1024:N1} GB e há {available / 1024.0 / 1024 / 1024:N1} GB.");
        }
        var inventory = await store.LoadInventoryAsync(ct);
        var replacementKeys = manifests.Select(item => item.Package.Key!)
            .ToHashSet(StringComparer.OrdinalIgnoreCase);
        // `before` lists every recorded manifest; `after` drops this product's entries for
        // packages being replaced and adds the new FILES manifests, so the difference names files
        // no longer owned.
        var before = inventory.Entries.Select(item => new ManifestLocation(item.TargetRoot, item.Manifest)).ToArray();
        var after = inventory.Entries
            .Where(item => !string.Equals(item.ProductId, request.ProductId, StringComparison.OrdinalIgnoreCase) ||
                           !replacementKeys.Contains(item.PackageKey))
            .Select(item => new ManifestLocation(item.TargetRoot, item.Manifest)).ToList();
        foreach (var (package, manifest, _) in manifests)
            if (package.InstallMode == "FILES")
                after.Add(new(TargetRoot(package, request), manifest));
        // Removal is confined to the roots of the FILES packages in this install.
        var allowedRoots = manifests.Where(item => item.Package.InstallMode == "FILES")
            .Select(item => TargetRoot(item.Package, request)).Distinct(StringComparer.OrdinalIgnoreCase).ToArray();
        foreach (var (package, manifest, _) in manifests)
        {
            ct.ThrowIfCancellationRequested();
            progress?.Report(new(package.Kind == "MTA_CLIENT" ? "mta-installer" : "download", package.Key));
            if (package.Kind == "MTA_CLIENT" && package.InstallMode == "INSTALLER")
            {
                // A compatible client skips the installer entirely; the package still gets its
                // manifest saved below.
                if (!compatible)
                {
                    await mta.InstallAsync(manifest, package.InstallerArgs!, request.StagingRoot,
                        effectiveMtaRoot, plan.Mirrors!, ct, control, meter?.ForFile(package.Key + ":installer"));
                    // Follow an existing registered installation instead of
                    // assuming the picker folder.
                    var root = registration?.GetRegisteredRoot() ?? effectiveMtaRoot;
                    // With no minimum there is nothing to confirm, so the install is accepted as
                    // is.
                    if (minimum is not null)
                    {
                        var installedBuild = await builds.GetBuildAsync(root, ct);
                        if (installedBuild is not { } installed || installed < minimum.Value)
                            throw new InstallationException("MTA_BUILD_UNKNOWN",
                                "Não foi possível confirmar a build instalada do MTA.");
                    }
                    // Because the MTA client is sorted first, updating the roots here redirects
                    // the FILES packages that follow to the actual install location.
                    effectiveMtaRoot = root;
                    request = request with { MtaRoot = root };
                    if (request.ResourceRootResolver is { } recoveryResolveResourceRoot)
                        request = request with { ResourceRoot = recoveryResolveResourceRoot(root) };
                }
            }
            else if (package.InstallMode == "FILES")
            {
                var root = TargetRoot(package, request);
                // If the target root moved after planning, the pending list is rebuilt for the new
                // root without progress, and `filesFixed` is corrected by the difference.
                if (pendingByPackage.TryGetValue(package.Key!, out var planned) &&
                    !string.Equals(Path.TrimEndingDirectorySeparator(planned.Root),
                        Path.TrimEndingDirectorySeparator(root), StringComparison.OrdinalIgnoreCase))
                {
                    var late = await PackageInstaller.PendingAsync(manifest, root, 4, null, ct);
                    filesFixed += late.Files.Count - planned.Plan.Files.Count;
                    pendingByPackage[package.Key!] = (late, root);
                }
                IProgress<InstallProgress>? progress2 = progress is null ? null : new Progress<InstallProgress>(item =>
                    progress.Report(new("download", package.Key, item.CompletedFiles, item.TotalFiles)));
                // The precomputed pending files are handed over so the installer can skip a second
                // scan; null when no plan exists for the key.
                await files.InstallFilesAsync(manifest, root, plan.Mirrors!, 4,
                    progress2, ct, control, meter, package.Key + ":",
                    pendingByPackage.TryGetValue(package.Key!, out var leftover) ? leftover.Plan.Files : null);
            }
            else throw new InvalidDataException("Modo de instalação não suportado.");
        }
        // Obsolete files are removed only when the loaded inventory is marked complete.
        if (inventory.Complete)
            await files.RemoveObsoleteFilesAsync(before, after, allowedRoots, ct);
        // Runs only after every package installed, so a failure earlier leaves the store without
        // the new manifests.
        foreach (var (package, _, bytes) in manifests)
            await store.SaveAsync(request.ProductId, package.Key!, package.Release!.Id!,
                bytes, package.Release.Manifest!.Sha256!, ct, TargetRoot(package, request));
        progress?.Report(new("complete"));
        return new(filesChecked, filesFixed);
    }

    /// <summary>
    /// Maps a package's target to a folder. `MTA_RESOURCES` needs a fully qualified path, and
    /// `GTA_ROOT` is allowed only for optional packages with a known GTA folder; anything else
    /// throws.
    /// </summary>
    static string TargetRoot(InstallPackage package, InstallationRequest request) => package.Target switch
    {
        "MTA_ROOT" => request.MtaRoot,
        "MTA_RESOURCES" when !string.IsNullOrWhiteSpace(request.ResourceRoot) &&
            Path.IsPathFullyQualified(request.ResourceRoot) => request.ResourceRoot,
        "MTA_RESOURCES" => throw new InvalidDataException("Não foi possível localizar a pasta de cache do MTA."),
        "LAUNCHER_DATA" => request.LauncherDataRoot,
        "GTA_ROOT" when package.IsRequired != true &&
            !string.IsNullOrWhiteSpace(request.GtaRoot) => request.GtaRoot,
        _ => throw new InvalidDataException("Destino de pacote não suportado.")
    };
}
