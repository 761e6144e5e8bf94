using System.Runtime.InteropServices;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Pridevio.Launcher.Configuration;
using Pridevio.Launcher.Contracts;
using Pridevio.Launcher.Features.Notifications;
using Pridevio.Launcher.Platform;
using WinRT.Interop;

namespace Pridevio.Launcher;

/// <summary>
/// The platform session (catalog, status, presence and MTA state), the primary action and the
/// install progress.
/// </summary>
public sealed partial class MainWindow
{
    [DllImport("user32.dll")]
    private static extern nint GetForegroundWindow();

    [DllImport("user32.dll")]
    private static extern bool PostMessage(nint hwnd, uint message, nint wParam, nint lParam);

    /// <summary>
    /// The launcher needs MTA 1.7 build 26909 or newer, as the installation modal tells the player;
    /// an older or unreadable client counts as outdated.
    /// </summary>
    private static readonly Version MinimumMtaBuild = new(1, 7, 0, 26909);

    /// <summary>
    /// The per-user folder that holds settings, installed manifests, staging and the installation id.
    /// </summary>
    private static string LauncherDataPath { get; } =
        Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Pridevio", "Launcher");

    private static InstalledManifestStore InstalledStore() => new(Path.Combine(LauncherDataPath, "installed"));

    /// <summary>
    /// The build number of a client version (its last part), as the catalog's MinMtaBuild counts it.
    /// </summary>
    private static int MinBuildFrom(Version? version) => version?.Revision ?? 0;

    private bool WindowActive() => _appWindow.IsVisible && GetForegroundWindow() == WindowNative.GetWindowHandle(this);

    private void InitializePlatform(LauncherConfiguration configuration)
    {
        _platformApi?.Dispose();
        _platformApi = new LauncherApiClient(configuration.ApiBaseUri);
    }

    /// <summary>
    /// A 401 renews the access token through the shared SessionRenewer; when renewal fails, the
    /// session ends and the login is shown again.
    /// </summary>
    private void ConfigureSessionRenewal()
    {
        _platformApi.TokenRenewer = async (staleToken, ct) =>
        {
            var renewed = await _sessionRenewer.RenewAsync(staleToken, ct);
            if (renewed is not null && _platformAccessToken is not null)
                _platformAccessToken = renewed;
            return renewed;
        };
        _platformApi.SessionExpired += () => DispatcherQueue.TryEnqueue(() =>
        {
            if (_platformAccessToken is null)
                return;
            _queueCancellation?.Cancel();
            _platformAccessToken = null;
            ShowLogin();
            ShowNotification(NotificationKind.Warning, "Sessão expirada", "Entre novamente para continuar.", true);
        });
    }

    /// <summary>
    /// Starts this sign-in's refresh loop; a newer sign-in, a cleared token or the window closing
    /// ends it.
    /// </summary>
    private void StartPlatformSession(string accessToken)
    {
        _platformAccessToken = accessToken;
        var version = ++_platformSessionVersion;
        _ = RunPlatformSessionAsync(version);
        _ = RefreshPreferencesAsync();
        _ = MonitorLauncherUpdateAsync(version);
    }

    private async Task RunPlatformSessionAsync(int version)
    {
        var token = _lifetimeCancellation.Token;
        bool Current() => version == _platformSessionVersion && _platformAccessToken is not null && !token.IsCancellationRequested;
        while (Current())
        {
            try
            {
                var catalog = await _platformApi.GetCatalogIfChangedAsync(_catalogEtag, token);
                var status = await _platformApi.GetStatusAsync(token);
                var presence = await _platformApi.GetPresenceAsync(_platformAccessToken, token);
                var running = await Task.Run(_mtaClient.HasRunningClient, token);
                if (!Current())
                    break;
                _catalogEtag = catalog.ETag;
                _platformCatalog = catalog.Catalog ?? _platformCatalog;
                _platformStatus = status;
                _presence = presence;
                SetMtaRunning(running);
                ShowOnlineCounts();
                if (_selectedProduct is { } selected)
                    await UpdatePlatformSelectionAsync(selected.Product.Id);
            }
            catch (OperationCanceledException) when (token.IsCancellationRequested)
            {
                break;
            }
            catch (Exception)
            {
                // A failed refresh keeps the last known state; the next pass tries again.
            }
            try
            {
                // The status document is read every 15 seconds; a launch wakes the loop early.
                await _platformWake.WaitAsync(TimeSpan.FromSeconds(15), token);
            }
            catch (OperationCanceledException)
            {
                break;
            }
        }
    }

    /// <summary>
    /// Writes each product's players as "online/capacity"; a product without both keeps the
    /// unavailable text.
    /// </summary>
    private void ShowOnlineCounts()
    {
        foreach (var item in LibraryList.Items.Concat(UnavailableLibraryList.Items).OfType<HomeProductItem>())
        {
            var status = _platformStatus?.Products?.FirstOrDefault(p => p.Id == item.Product.Id);
            item.OnlineText = status is { Online: { } online, Capacity: { } capacity } ? $"{online}/{capacity}" : "Online indisponível";
        }
        if (_selectedProduct is { } selected)
            HomeOnlineText.Text = selected.OnlineText;
    }

    private void SetMtaRunning(bool running)
    {
        if (running == _mtaRunning)
            return;
        _mtaRunning = running;
        if (!running)
            _mtaClosedAt = _clock.Elapsed;
    }

    /// <summary>
    /// Null until MTA has been seen closing in this session.
    /// </summary>
    private TimeSpan? SinceMtaClosed() => _mtaClosedAt is { } closed ? _clock.Elapsed - closed : null;

    private void OnLauncherStartedMta()
    {
        _mtaLaunchedAt = _clock.Elapsed;
        _mtaClosedAt = null;
        _mtaRunning = true;
        _platformWake.Release();
    }

    /// <summary>
    /// Shows the primary action (install, update, play, queue, waiting, unavailable, maintenance
    /// or playing), remembers it for the product and mirrors it in the tray.
    /// </summary>
    private void SetPrimary(string kind, string label, string detail, bool enabled = true)
    {
        _primaryAction = kind;
        var product = _selectedProduct?.Product;
        if (product is not null)
            _lastPrimary[product.Id] = (label, detail, kind, !enabled);
        var theme = LauncherPlatformThemes.Resolve(product?.Platform);
        InstallButton.Style = (Style)RootGrid.Resources[enabled ? theme.AvailableInstallStyleKey : theme.UnavailableInstallStyleKey];
        InstallButton.Content = label;
        InstallButton.IsEnabled = enabled;
        HomeActionStatus.Text = detail;
        HomeActionStatusIcon.Visibility = string.IsNullOrWhiteSpace(detail) ? Visibility.Collapsed : Visibility.Visible;
        HomeActionStatusUpdate.Visibility = kind == "update" ? Visibility.Visible : Visibility.Collapsed;
        HomeActionStatusInfo.Visibility = kind == "update" ? Visibility.Collapsed : Visibility.Visible;
        HomeActionStatusInfo.Source = kind switch
        {
            "playing" => StatusPlayingIcon,
            "maintenance" => StatusMaintenanceIcon,
            _ => StatusInfoIcon
        };
        UpdateTrayState(product is null ? "Pridevio Launcher" : $"{product.Name}: {label}", enabled && kind is "play" or "queue");
    }

    /// <summary>
    /// Moves the installation bar to percent (0 to 100); indeterminate marks a value still on its
    /// way, drawn with a short animation.
    /// </summary>
    private void SetInstallProgress(double percent, bool indeterminate)
    {
        var value = Math.Clamp(percent, 0, 100);
        InstallLivePercent.Text = $"{value:N0}%";
        Motion.SetProgress(InstallLiveFill, value / 100, indeterminate);
    }

    /// <summary>
    /// Marks the steps before step as done and step as active; 5 marks every step done and 0
    /// leaves them as they are.
    /// </summary>
    private void SetInstallStep(int step)
    {
        if (step <= 0)
            return;
        var icons = new[] { InstallStepIcon1, InstallStepIcon2, InstallStepIcon3, InstallStepIcon4 };
        for (var index = 0; index < icons.Length; index++)
            icons[index].Source = index + 1 < step ? StepDone : index + 1 == step ? StepActive : StepPending;
    }

    /// <summary>
    /// News shown on the selected product's home.
    /// </summary>
    private bool LocalizedNews(LauncherNews news) => news.ProductId == _selectedProduct?.Product.Id;

    private static string DescribeError(Exception error) => error switch
    {
        LauncherApiException or InvalidDataException => error.Message,
        HttpRequestException or TaskCanceledException => "Sem conexão com o servidor. Verifique sua internet e tente de novo.",
        _ => "Tente novamente em instantes."
    };

    private void QueueCancelButton_Click(object sender, RoutedEventArgs eventArgs)
    {
        _sounds.Play(SoundCue.Toggle);
        _queueCancellation?.Cancel();
    }

    /// <summary>
    /// A channel the player picks is remembered per product in the account settings, which
    /// RefreshPreferencesAsync reads back.
    /// </summary>
    private void ChannelSelector_SelectionChanged()
    {
        if (_settingChannels || ChannelSelector.SelectedItem is not ChannelChoice choice || _selectedProduct is not { } item)
            return;
        _sounds.Play(SoundCue.Toggle);
        _currentChannel = choice;
        _preferredChannels[item.Product.Id] = choice.Channel.Id;
        _ = SaveAccountSettingsAsync(new { preferredChannels = _preferredChannels }, quiet: true);
        _ = UpdatePlatformSelectionAsync(item.Product.Id);
    }
}
