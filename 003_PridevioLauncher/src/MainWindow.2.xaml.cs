/*
 * Drives the main window's play, install and launcher-update actions. The primary action either
 * opens the install modal, launches straight to the product's configured MTA endpoint when no
 * channel is selected, or waits in the platform queue and then launches with the admitted
 * endpoint. Installation fetches or reuses a plan, shows non-required packages as checkboxes, and
 * runs an `InstallationCoordinator`. Its stage and byte progress are mapped onto the step labels
 * and the bar, and telemetry is reported afterwards. `_queueCancellation` and
 * `_installationCancellation` are the in-flight markers for a queue wait and an install.
 * `_currentInstallPlan` is shared by preload, package preparation and the run, and
 * `_downloadControl` lives only while a run is active.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Runtime.InteropServices;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using Pridevio.Launcher;
using Pridevio.Launcher.Features.Notifications;
using Pridevio.Launcher.Platform;
using Pridevio.Launcher.Services;
using Microsoft.UI;
using Microsoft.UI.Windowing;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Input;
using Microsoft.UI.Xaml.Media;
using Windows.Foundation;
using Windows.Graphics;
using Windows.Media.Core;
using Windows.Storage;
using Windows.Storage.Streams;
using Windows.System;
using WinRT.Interop;
using DrawingImage = System.Drawing.Image;
using ModernPixelFormat = System.Drawing.Imaging.PixelFormat;

namespace Pridevio.Launcher;

public sealed partial class MainWindow
{
    /// <summary>
    /// Dispatches on `_primaryAction`. Only "play" and "queue" go on to a launch, and only when a
    /// channel is selected does that launch go through the queue.
    /// </summary>
    private async Task HandlePrimaryActionAsync()
    {
        var item = _selectedProduct;
        if (item is null)
            return;

        if (_primaryAction is "install" or "update")
        {
            OpenInstallationModal(item);
            return;
        }

        // Any other state, such as the "waiting" label set during a queue wait, makes the click do
        // nothing.
        if (_primaryAction is not ("play" or "queue"))
            return;

        // When another session is reported, declining the confirmation returns before any queue or
        // launch work starts.
        if (_elsewhereNotice is not null &&
            !await ConfirmActionAsync("Entrar mesmo assim?",
                _elsewhereNotice + ". Entrar aqui pode desconectar a sessão do outro computador.", "Entrar", "Cancelar"))
            return;

        // Without a channel there is no queue, so the launch connects directly to the endpoint
        // configured for the product.
        var channelId = _currentChannel?.Channel.Id;
        if (channelId is null)
        {
            if (TryGetMtaEndpoint(item.Product, out var host, out var port))
                await LaunchServerAndCloseIfSuccessfulAsync(item.Product, null, host, port);
            else
                ShowNotification(NotificationKind.Warning, "Servidor não configurado", "O servidor ainda não tem endereço disponível.");
            return;
        }

        // A non-null `_queueCancellation` means a queue wait is already running, so a second click
        // returns here instead of joining the queue twice. A missing token or API also returns
        // silently.
        if (_platformAccessToken is null || _platformApi is null || _queueCancellation is not null)
            return;

        // Linking to `_lifetimeCancellation` ends the wait when the window's lifetime token is
        // cancelled. Storing the source in the field is what the guard above checks.
        using var queue = CancellationTokenSource.CreateLinkedTokenSource(_lifetimeCancellation.Token);
        _queueCancellation = queue;
        QueueCancelButton.Visibility = Visibility.Visible;
        try
        {
            // Rewrites the primary button while queued. For 90 estimated seconds, Ceiling(1.5)
            // shows "~2 min", and 20 seconds still shows "~1 min" because of Math.Max. A null
            // position shows "—".
            var progress = new Progress<QueueResult>(state =>
            {
                if (state.State == "QUEUED")
                    SetPrimary("waiting", "Aguardando...",
                        state.EstimatedWaitSeconds is > 0 and var seconds
                            ? $"Posição {state.Position?.ToString() ?? "—"} · ~{Math.Max(1, (int)Math.Ceiling(seconds / 60.0))} min"
                            : $"Posição {state.Position?.ToString() ?? "—"}");
            });
            var ready = await new QueueWorkflow(_platformApi).WaitForAdmissionAsync(
                channelId, _platformAccessToken, progress, queue.Token);

            // An expired admission ends the attempt without launching or leaving the queue.
            if (ready.State == "EXPIRED")
            {
                ShowNotification(NotificationKind.Warning, "Ticket expirado", "Entre na fila novamente.");
                return;
            }

            // The endpoint comes from validating the admission against the current UTC time.
            // Anything it throws lands in the generic error branch below.
            var endpoint = QueueConnectionPolicy.Validate(ready, DateTimeOffset.UtcNow);
            if (_notificationsEnabled && ready.State == "READY")
                NotifyInTray("Sua vaga está pronta", "O MTA será aberto para entrar no servidor.");

            var launched = await LaunchServerAndCloseIfSuccessfulAsync(
                item.Product, ready.Ticket?.ExpiresAt, endpoint.Host, endpoint.Port);
            // A failed launch leaves the queue explicitly. It uses the lifetime token rather than
            // the queue token, so the leave request does not depend on the queue source.
            if (!launched)
                await _platformApi.LeaveQueueAsync(channelId, _platformAccessToken, _lifetimeCancellation.Token);
        }
        catch (OperationCanceledException)
        {
            // Reached both when the queue token is cancelled and when the window's lifetime token
            // is.
            ShowNotification(NotificationKind.Warning, "Fila cancelada", "Você saiu da fila.");
        }
        catch (Exception error)
        {
            ShowNotification(
                NotificationKind.Error, "Não foi possível entrar", DescribeError(error));
        }
        finally
        {
            // ReferenceEquals clears the field only if it still holds this attempt's source, which
            // the `using` disposes when the method exits.
            if (ReferenceEquals(_queueCancellation, queue))
                _queueCancellation = null;
            QueueCancelButton.Visibility = Visibility.Collapsed;
            // Refreshing the selection replaces the "Aguardando..." label with the product's real
            // state.
            if (_selectedProduct is not null)
                await UpdatePlatformSelectionAsync(_selectedProduct.Product.Id);
        }
    }

    /// <summary>
    /// Fetches the STABLE plan early so disk space can be shown before the install starts.
    /// </summary>
    private async Task PreloadInstallPlanAsync()
    {
        try
        {
            if (_selectedProduct is null || _platformApi is null)
                return;

            var productId = _selectedProduct.Product.Id;
            var plan = await _platformApi.GetInstallPlanAsync(productId, "STABLE", _lifetimeCancellation.Token);

            // If the user switched products during the fetch, the result belongs to the old
            // product and is dropped.
            if (_selectedProduct?.Product.Id != productId)
                return;

            _currentInstallPlan = plan;
            UpdateDiskSpace();
        }
        catch (Exception)
        {
            // Preflight only sets expectations; Run() will fetch the plan itself
            // and surface any real error when the install actually starts.
        }
    }

    /// <summary>
    /// Always refetches the plan, overwriting any preloaded one, then rebuilds the optional-package
    /// list. Returns false when nothing is selected, the API is missing, or the fetch fails, and
    /// the fetch failure also shows an error.
    /// </summary>
    private async Task<bool> PrepareOptionalPackagesAsync()
    {
        try
        {
            if (_selectedProduct is null || _platformApi is null)
                return false;

            _currentInstallPlan = await _platformApi.GetInstallPlanAsync(
                _selectedProduct.Product.Id, "STABLE", _lifetimeCancellation.Token);
            OptionalPackagesPanel.Children.Clear();
            // A null package list yields no rows. Only packages with IsRequired explicitly false
            // and a release are offered, so a null IsRequired is excluded.
            var optional = _currentInstallPlan.Packages?
                .Where(package => package.IsRequired == false && package.Release is not null) ??
                Array.Empty<InstallPackage>();

            foreach (var package in optional)
            {
                // Converts bytes to GiB: 3221225472 bytes gives 3.0. A missing or zero size shows
                // just the package name.
                var sizeGb = package.Release!.TotalSize.GetValueOrDefault() / 1024d / 1024 / 1024;
                // Tag carries the package key that `RunInstallationAsync` reads back. Saved
                // selections for this product, compared case-insensitively, take priority over
                // DefaultSelected.
                var checkbox = new CheckBox
                {
                    Content = sizeGb > 0 ? $"{package.Name} (ocupa cerca de {sizeGb:N1} GB)" : package.Name,
                    Tag = package.Key,
                    Style = (Style)RootGrid.Resources["PridevioFigmaCheckBoxStyle"],
                    IsChecked = _optionalSelections.TryGetValue(_selectedProduct.Product.Id, out var saved)
                        ? saved.Contains(package.Key, StringComparer.OrdinalIgnoreCase)
                        : package.DefaultSelected ?? false
                };
                // Each checkbox sits inside a Border; `OptionalPackageBoxes` relies on exactly
                // this nesting to find them.
                OptionalPackagesPanel.Children.Add(new Border
                {
                    Background = new SolidColorBrush(Windows.UI.Color.FromArgb(38, 134, 134, 134)),
                    CornerRadius = new CornerRadius(5),
                    Padding = new Thickness(15, 15, 15, 15),
                    Child = checkbox
                });
            }
            return true;
        }
        catch (Exception)
        {
            ShowNotification(NotificationKind.Error, "Instalação indisponível", "Não foi possível carregar o plano de instalação.");
            return false;
        }
    }

    /// <summary>
    /// Yields only checkboxes that are the direct child of a Border in the panel.
    /// </summary>
    private IEnumerable<CheckBox> OptionalPackageBoxes()
        => OptionalPackagesPanel.Children.OfType<Border>()
            .Select(row => row.Child).OfType<CheckBox>();

    /// <summary>
    /// 1610612736 bytes formats as "1.5 GB". Anything below 1 GiB is shown in whole MB, so
    /// 524288000 bytes becomes "500 MB".
    /// </summary>
    private static string FormatSize(long bytes)
        => bytes >= 1024L * 1024 * 1024
            ? $"{bytes / 1073741824.0:N1} GB"
            : $"{bytes / 1048576.0:N0} MB";

    /// <summary>
    /// 1 h 5 min formats as "1:05:00", 90 seconds as "01:30", and an unknown ETA as "—".
    /// </summary>
    private static string FormatEta(TimeSpan? remaining)
        => remaining is { } span ? (span.TotalHours >= 1 ? span.ToString(@"h\:mm\:ss") : span.ToString(@"mm\:ss")) : "—";

    /// <summary>
    /// A non-null `_installationCancellation` marks a run in progress, so repeated clicks return
    /// here.
    /// </summary>
    private async Task RunInstallationAsync()
    {
        if (_selectedProduct is null || _platformApi is null || _installationCancellation is not null)
            return;

        // Refuses to start while an MTA client process is running.
        if (_mtaClient.HasRunningClient())
        {
            ShowNotification(NotificationKind.Warning, "MTA aberto", "Feche o Multi Theft Auto antes de instalar ou reparar.");
            return;
        }

        var productId = _selectedProduct.Product.Id;
        using var cancellation = CancellationTokenSource.CreateLinkedTokenSource(_lifetimeCancellation.Token);
        _installationCancellation = cancellation;
        _downloadControl = new DownloadControl();
        var watch = Stopwatch.StartNew();
        // These report values start as a failure at "disk-check" and are updated by the progress
        // callbacks. The finally block sends whatever they hold when the run ends.
        var outcome = "FAILURE";
        string? errorCode = null;
        var reportStage = "disk-check";
        long reportBytes = 0;
        NewInstallProgressImage.ImageSource = HomeBackgroundImage.Source;
        InstallLiveStage.Text = "Instalando " + (_selectedProduct.Product.Name ?? "DalveRio");
        InstallStepText1.Text = "Verificando arquivos";
        InstallStepText2.Text = "Instalando o MTA";
        InstallStepText3.Text = "Baixando arquivos do servidor";
        SetInstallProgress(0, indeterminate: false);
        SetInstallStep(1);
        ShowNewInstallStage("progress");

        try
        {
            // Reuses the preloaded or prepared plan when there is one, otherwise fetches STABLE
            // with the install token.
            var plan = _currentInstallPlan ?? await _platformApi.GetInstallPlanAsync(productId, "STABLE", cancellation.Token);
            var selected = OptionalPackageBoxes()
                .Where(checkbox => checkbox.IsChecked == true && checkbox.Tag is string)
                .Select(checkbox => (string)checkbox.Tag!)
                .ToHashSet(StringComparer.OrdinalIgnoreCase);
            // Persisting the selection per product is what lets `PrepareOptionalPackagesAsync`
            // restore these checkboxes next time.
            _optionalSelections[productId] = selected.ToArray();
            await SaveAccountSettingsAsync(new
            {
                optionalPackages = _optionalSelections
            });

            // The result is discarded; gtaPath is passed on whether or not a directory was found.
            _ = _mtaClient.TryFindGtaDirectory(out var gtaPath);
            // The cache resolver prefers an existing MTA resource cache and otherwise derives a
            // path from the MTA root it is given.
            var request = new InstallationRequest(
                productId,
                NewInstallPath.Text,
                LauncherDataPath,
                gtaPath,
                Path.Combine(LauncherDataPath, "staging"),
                _automaticInstall,
                selected,
                null,
                mtaRoot => _mtaClient.TryFindResourceCache(out var cache) ? cache : MtaCachePath.ForInstall(mtaRoot),
                true);
            using var downloader = new SecureDownloader(new TrustedDownloadPolicy(["api.game-portal.example", "cdn.game-portal.example"]));
            var mtaRegistration = new WindowsMtaRegistration();
            var coordinator = new InstallationCoordinator(
                downloader,
                new PackageInstaller(downloader),
                new MtaInstaller(downloader, new WindowsInstallerRunner(), mtaRegistration),
                InstalledStore(),
                new WindowsDiskSpace(),
                new MtaBuildProbe(),
                mtaRegistration);
            // Both progress callbacks share these two values. The bar only ever moves forward, and
            // byte progress takes over from hash-count progress once it appears.
            var bytesReported = false;
            var lastPercent = 0.0;
            // The speed/transferred/ETA labels don't need every sample — cap
            // the UI repaints at ~6/s regardless of how often the meter fires.
            var lastPaint = Stopwatch.StartNew();
            var meter = new TransferMeter(0, new Progress<TransferSnapshot>(snapshot =>
            {
                reportBytes = snapshot.BytesDownloaded;
                // Skips repaints within 150 ms of the last one, about 6.7 per second. A sample
                // that reaches the total is always painted.
                if (lastPaint.ElapsedMilliseconds < 150 && snapshot.BytesDownloaded < snapshot.TotalBytes)
                    return;
                lastPaint.Restart();
                // 12500000 bytes per second shows "12.5 MB/s · 100 Mbps".
                InstallLiveSpeed.Text = $"{snapshot.BytesPerSecond / 1e6:N1} MB/s · {snapshot.BytesPerSecond * 8 / 1e6:N0} Mbps";
                InstallLiveBytes.Text = FormatSize(snapshot.BytesDownloaded);
                InstallLiveTotal.Text = FormatSize(snapshot.TotalBytes);
                InstallLiveEta.Text = FormatEta(snapshot.Remaining);
                // Hashing reports bytes against an unknown total; only a known
                // total can drive the progress bar.
                if (snapshot.TotalBytes <= 0)
                    return;
                if (!bytesReported)
                {
                    // Hashing reports counts; the first bytes-against-total
                    // sample decides which scale drives the bar from here.
                    bytesReported = true;
                    lastPercent = 0;
                    SetInstallProgress(0, indeterminate: false);
                }
                // Capped at 99 so the bar reaches 100 only after the coordinator returns. For
                // example, 600 MB of 1200 MB gives 50.
                var percent = Math.Min(99, 100.0 * snapshot.BytesDownloaded / snapshot.TotalBytes);
                if (percent > lastPercent)
                {
                    lastPercent = percent;
                    SetInstallProgress(percent, indeterminate: true);
                }
            }));
            // Only the five working stages update reportStage, so "complete" or an unknown stage
            // leaves telemetry pointing at the last real stage.
            var coordinatorProgress = new Progress<InstallationStage>(stage =>
            {
                if (stage.Stage is "disk-check" or "download" or "mta-installer" or "verify" or "repair")
                    reportStage = stage.Stage;
                // Maps each stage to a step number; any unlisted stage passes 0.
                SetInstallStep(stage.Stage switch
                {
                    "disk-check" or "verify" => 1,
                    "mta-installer" => 2,
                    "download" => 3,
                    "complete" => 5,
                    _ => 0
                });
                switch (stage.Stage)
                {
                    // 250 of 1000 hashed shows "Verificando arquivos 25%". It moves the bar only
                    // until the first byte sample sets bytesReported.
                    case "verify" when stage.BytesTotal > 0:
                        {
                            // Hashing reports counts in the same events as the
                            // byte-based progress, so the total alone decides.
                            var verifyPercent = Math.Min(99, 100.0 * stage.BytesDone / stage.BytesTotal);
                            InstallStepText1.Text = $"Verificando arquivos {verifyPercent:N0}%";
                            if (!bytesReported && verifyPercent > lastPercent)
                            {
                                lastPercent = verifyPercent;
                                SetInstallProgress(verifyPercent, indeterminate: true);
                            }
                            break;
                        }
                    case "mta-installer":
                        InstallStepText1.Text = "Arquivos verificados";
                        InstallStepText2.Text = "Instalando o MTA";
                        break;
                    case "download":
                        InstallStepText1.Text = "Arquivos verificados";
                        InstallStepText3.Text = stage.Total > 0
                            ? $"Baixando arquivos do servidor ({stage.Completed:N0}/{stage.Total:N0})"
                            : "Baixando arquivos do servidor";
                        break;
                }
            });

            var summary = await coordinator.InstallAsync(
                plan, request, coordinatorProgress, _downloadControl, cancellation.Token, meter);

            // Windows preferences are applied in their own try block, so a failure there only
            // warns and the install still counts as a success.
            try
            {
                if (_automaticInstall)
                {
                    WindowsPreferences.SetStartsWithWindows(InstallStartupOption.IsChecked == true);
                    if (InstallShortcutOption.IsChecked == true)
                        WindowsPreferences.CreateDesktopShortcut();
                    await SaveAccountSettingsAsync(new
                    {
                        addLauncherToStartup = InstallStartupOption.IsChecked == true,
                        createDesktopShortcut = InstallShortcutOption.IsChecked == true
                    });
                }
            }
            catch (Exception)
            {
                ShowNotification(NotificationKind.Warning, "Preferências locais", "A instalação terminou, mas não foi possível aplicar as opções do Windows.");
            }

            outcome = "SUCCESS";
            SetInstallProgress(100, indeterminate: true);
            SetInstallStep(5);
            ShowNotification(NotificationKind.Success, "Instalação concluída", summary.Describe());
            // The short delay keeps the finished bar on screen before the stage is hidden.
            await Task.Delay(500, cancellation.Token);
            HideInstallationImmediately();
            // The cached check still holds the old release; it goes before the refresh reads it.
            _installCache.Remove(productId);
            await UpdatePlatformSelectionAsync(productId);
        }
        catch (OperationCanceledException)
        {
            outcome = "CANCELLED";
            ShowNotification(NotificationKind.Warning, "Instalação cancelada", "Você pode retomar a instalação depois.");
        }
        catch (Exception error)
        {
            // The error code chooses both the severity and the title. Only a missing GTA or a full
            // disk is shown as an error; everything else is a warning.
            errorCode = InstallationErrors.CodeFor(error);
            ShowNotification(
                errorCode is "GTA_NOT_FOUND" or "DISK_FULL" ? NotificationKind.Error : NotificationKind.Warning,
                errorCode switch
                {
                    "GTA_NOT_FOUND" => "GTA San Andreas não encontrado",
                    "DISK_FULL" => "Sem espaço em disco",
                    _ => "Instalação não concluída"
                },
                InstallationErrors.MessageFor(error));
        }
        finally
        {
            // Clearing these fields re-enables a new install and makes the pause button inert. The
            // cache entry is removed again so failed and cancelled runs refresh too.
            _installationCancellation = null;
            _downloadControl = null;
            _installCache.Remove(productId);
            // Started without awaiting, so the refresh of installed servers does not delay
            // telemetry.
            RefreshInstalledServersAsync();
            try
            {
                // Telemetry gets its own 5-second timeout rather than the install token, so it is
                // still sent after a cancel. Any failure is ignored.
                using var reportTimeout = new CancellationTokenSource(TimeSpan.FromSeconds(5));
                var createdAt = await InstallationIdentity.GetAsync(LauncherDataPath, reportTimeout.Token);
                // An error code is attached only when the outcome is a failure, with
                // INSTALL_FAILED used when none was classified.
                await _platformApi.SendTelemetryAsync(new InstallTelemetry(
                    createdAt, LauncherVersion.Version, Environment.OSVersion.VersionString, productId,
                    ResourcesReleaseId(), reportStage, outcome,
                    outcome == "FAILURE" ? errorCode ?? "INSTALL_FAILED" : null, null,
                    reportBytes, watch.ElapsedMilliseconds),
                    _platformAccessToken, reportTimeout.Token);
            }
            catch (Exception)
            {
            }
        }
    }

    /// <summary>
    /// Signals cancellation and hides the stage at once, without waiting for the coordinator to
    /// stop.
    /// </summary>
    private void CancelInstall_Click(object sender, RoutedEventArgs e)
    {
        _installationCancellation?.Cancel();
        HideInstallationImmediately();
    }

    /// <summary>
    /// Toggles `_downloadControl`, and the button label always names the next action. It does
    /// nothing outside an active install.
    /// </summary>
    private void PauseInstall_Click(object sender, RoutedEventArgs e)
    {
        if (_downloadControl is null)
            return;
        if (_downloadControl.IsPaused)
        {
            _downloadControl.Resume();
            InstallPauseButton.Content = "Pausar";
            return;
        }
        _downloadControl.Pause();
        InstallPauseButton.Content = "Retomar";
    }

    /// <summary>
    /// Relies on callers having checked `_platformApi`; `CheckLauncherUpdateAsync` does so before
    /// calling.
    /// </summary>
    private async Task<LauncherUpdate> FetchUpdateAsync() =>
        await _platformApi!.GetUpdateAsync(
            LauncherVersion.Version, LauncherVersion.Build, UpdateChannel.Current(LauncherDataPath),
            _lifetimeCancellation.Token);

    /// <summary>
    /// Returns false only on cancellation or after a failed mandatory update has exited the
    /// launcher. Otherwise it returns true or the result of `CheckUpdateAsync`.
    /// </summary>
    private async Task<bool> CheckLauncherUpdateAsync(bool startup)
    {
        if (_platformApi is null)
            return true;

        var mandatory = false;
        try
        {
            var info = await FetchUpdateAsync();
            // With nothing to install, the pending update and its notice are cleared.
            if (info.UpdateAvailable != true && info.Mandatory != true)
            {
                _pendingUpdate = null;
                UpdateNoticeButton.Visibility = Visibility.Collapsed;
                // Only the manual check announces itself; the startup one is silent.
                if (!startup)
                    ShowNotification(NotificationKind.Success, "Launcher atualizado",
                        "Você já tem a versão mais recente disponível.");
                return true;
            }
            // Set before `CheckUpdateAsync` runs, so a failure inside a mandatory update reaches
            // the exit branch. A failure in the fetch itself leaves it false.
            mandatory = info.Mandatory == true;
            _pendingUpdate = info;
            return await CheckUpdateAsync(info, true, mandatory);
        }
        catch (OperationCanceledException)
        {
            return false;
        }
        catch (Exception error)
        {
            ShowNotification(NotificationKind.Warning, "Atualização indisponível",
                error is LauncherApiException api ? api.Message : "Não foi possível verificar ou instalar a atualização.");
            if (mandatory)
            {
                ExitLauncher();
                return false;
            }
            return true;
        }
    }

    /// <summary>
    /// A mandatory update can't run while the game is open or an install is in progress, so the
    /// notice tells the user to close the game instead.
    /// </summary>
    private void ShowUpdateNotice(LauncherUpdate update)
    {
        UpdateNoticeButton.Content =
            update.Mandatory == true && (_mtaRunning || _installationCancellation is not null)
                ? "Atualização obrigatória: feche o jogo para atualizar"
                : "Nova versão " + update.Latest?.Version + " · Atualizar";
        UpdateNoticeButton.Visibility = Visibility.Visible;
    }

    /// <summary>
    /// As an async void event handler it catches its own exceptions. It rechecks the running client
    /// directly rather than trusting `_mtaRunning`.
    /// </summary>
    private async void UpdateNotice_Click(object sender, RoutedEventArgs e)
    {
        if (_pendingUpdate is not { } update)
            return;
        if (update.Mandatory == true && (_mtaClient.HasRunningClient() || _installationCancellation is not null))
        { ShowNotification(NotificationKind.Warning, "Atualização obrigatória", "Feche o jogo para atualizar o launcher."); return; }
        try { await CheckUpdateAsync(update, true, update.Mandatory == true); }
        catch (OperationCanceledException) { }
        catch (Exception error) { ShowNotification(NotificationKind.Warning, "Atualização indisponível", error is LauncherApiException api ? api.Message : "Não foi possível instalar a atualização."); }
    }
}
