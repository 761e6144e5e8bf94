/*
 * Runs several window features: background polling for launcher updates, account and local
 * preference toggles, the installed-servers list in settings with verify and uninstall actions,
 * and the tray icon with close-to-tray behaviour. Account preferences are pulled into fields by
 * RefreshPreferencesAsync. Each toggle pushes its change through SaveAccountSettingsAsync before
 * changing local state, and RefreshPreferenceLabels redraws the toggles from those fields. Row
 * buttons carry a product id in Tag, which the click handlers read back to find the library item.
 * Shared fields such as _installationCancellation and _mtaClient keep installs, uninstalls and
 * mandatory updates from overlapping. _exitRequested decides whether closing the window hides it
 * or really closes it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Pridevio.Launcher.Contracts;
using Pridevio.Launcher.Features.Notifications;

namespace Pridevio.Launcher;

public sealed partial class MainWindow
{
    /// <summary>
    /// Keeps running only while three things hold: the window lifetime is not cancelled, the
    /// session version captured at start still matches _platformSessionVersion, and an access token
    /// exists. A new session or a logout therefore ends this loop at its next wake-up, which comes
    /// every 15 seconds.
    /// </summary>
    private async Task MonitorLauncherUpdateAsync(int version)
    {
        // The check clock starts at the current time, so the first hourly check comes an hour
        // after start and a requested check needs at least 10 minutes.
        TimeSpan lastCheck = _clock.Elapsed;
        while (!_lifetimeCancellation.IsCancellationRequested &&
               version == _platformSessionVersion &&
               _platformAccessToken is not null)
        {
            try
            {
                await Task.Delay(TimeSpan.FromSeconds(15), _lifetimeCancellation.Token);
            }
            catch (OperationCanceledException)
            {
                // Cancelling the lifetime during the delay ends monitoring rather than running one
                // more tick.
                break;
            }

            try
            {
                // Skipping here leaves _updateRequested untouched, so a pending request is still
                // seen on a later tick.
                if (_platformApi is null || _updateBusy)
                {
                    continue;
                }

                TimeSpan now = _clock.Elapsed;
                // Example: with the flag set 12 minutes after the last check, the check runs; at 4
                // minutes it does not. At 60 minutes it runs with or without the flag.
                bool recentForcedCheck = _updateRequested &&
                                         now - lastCheck >= TimeSpan.FromMinutes(10);
                bool checkDue = now - lastCheck >= TimeSpan.FromHours(1) ||
                                recentForcedCheck;
                // The request flag is cleared on every tick that gets this far, whether or not it
                // caused a check.
                _updateRequested = false;
                if (checkDue)
                {
                    // The timestamp moves before the fetch, so a fetch that throws (swallowed
                    // below) still waits a full interval before retrying.
                    lastCheck = now;
                    Pridevio.Launcher.Platform.LauncherUpdate update = await FetchUpdateAsync();
                    // A null flag counts as not true, so only an explicit true for either field
                    // keeps an update pending.
                    if (update.UpdateAvailable != true && update.Mandatory != true)
                    {
                        _pendingUpdate = null;
                        UpdateNoticeButton.Visibility = Visibility.Collapsed;
                        continue;
                    }

                    _pendingUpdate = update;
                }

                // A pending update survives across ticks. Its notice is shown again every 15
                // seconds, and a mandatory install is retried once nothing blocks it.
                Pridevio.Launcher.Platform.LauncherUpdate? pendingUpdate = _pendingUpdate;
                if (pendingUpdate is null)
                {
                    continue;
                }

                ShowUpdateNotice(pendingUpdate);
                if (pendingUpdate.Mandatory != true)
                {
                    continue;
                }

                // A mandatory update waits while the game is running, a client process is
                // detected, or an install or queue run owns its cancellation source.
                if (_mtaRunning ||
                    _mtaClient.HasRunningClient() ||
                    _installationCancellation is not null ||
                    _queueCancellation is not null)
                {
                    continue;
                }

                // A false result from CheckUpdateAsync ends monitoring for this session.
                if (!await CheckUpdateAsync(pendingUpdate, WindowActive(), true))
                {
                    break;
                }
            }
            catch (OperationCanceledException)
            {
                // Other exceptions are swallowed below so one failed tick does not stop the loop.
                break;
            }
            catch (Exception)
            {
            }
        }
    }

    /// <summary>
    /// The handler is async void, so failures inside CheckLauncherUpdateAsync are not observed
    /// here.
    /// </summary>
    private async void CheckUpdate_Click(object sender, RoutedEventArgs e) => await CheckLauncherUpdateAsync(false);
    /// <summary>
    /// Each setting is applied only when present with the expected JSON kind. Missing or mistyped
    /// keys leave the current field values as they are. Without an API client or token it returns
    /// without touching anything.
    /// </summary>
    private async Task RefreshPreferencesAsync()
    {
        if (_platformApi is null || _platformAccessToken is null)
        {
            return;
        }

        try
        {
            JsonElement response = await _platformApi.GetSettingsAsync(
                _platformAccessToken,
                _lifetimeCancellation.Token);
            if (response.TryGetProperty("settings", out JsonElement settings))
            {
                if (settings.TryGetProperty("preferredChannels", out JsonElement channels) &&
                    channels.ValueKind == JsonValueKind.Object)
                {
                    _preferredChannels = JsonSerializer.Deserialize<Dictionary<string, string>>(
                        channels.GetRawText()) ?? new();
                }

                if (settings.TryGetProperty("optionalPackages", out JsonElement optional) &&
                    optional.ValueKind == JsonValueKind.Object)
                {
                    _optionalSelections = JsonSerializer.Deserialize<Dictionary<string, string[]>>(
                        optional.GetRawText()) ?? new();
                }

                if (settings.TryGetProperty("desktopNotifications", out JsonElement notifications) &&
                    notifications.ValueKind is JsonValueKind.True or JsonValueKind.False)
                {
                    _notificationsEnabled = notifications.GetBoolean();
                }

                if (settings.TryGetProperty("autoLogin", out JsonElement autoLogin) &&
                    autoLogin.ValueKind is JsonValueKind.True or JsonValueKind.False)
                {
                    // Auto-login is kept in the local settings record and written to disk, not
                    // only in memory.
                    _localSettings = _localSettings with { AutoLogin = autoLogin.GetBoolean() };
                    await _settingsStore.WriteAsync(_localSettings, _lifetimeCancellation.Token);
                }
            }

            // Labels are redrawn even when the response has no "settings" object.
            RefreshPreferenceLabels();
        }
        catch (OperationCanceledException)
        {
        }
        catch (Exception)
        {
            // Cancellation is silent, while any other failure, including a failed local write,
            // shows one warning.
            ShowNotification(NotificationKind.Warning, "Preferências indisponíveis", "Não foi possível sincronizar suas configurações.", true);
        }
    }
    private void RefreshPreferenceLabels()
    {
        // Startup and desktop-shortcut toggles are read from the live Windows state on every
        // redraw; the other three come from fields.
        Pridevio.Launcher.Services.Motion.SetToggle(StartupSettingButton, Pridevio.Launcher.Services.WindowsPreferences.StartsWithWindows(), true);
        Pridevio.Launcher.Services.Motion.SetToggle(NotificationSettingButton, _notificationsEnabled, true);
        Pridevio.Launcher.Services.Motion.SetToggle(AutoLoginSettingButton, _localSettings.AutoLogin, true);
        Pridevio.Launcher.Services.Motion.SetToggle(ShortcutSettingButton, Pridevio.Launcher.Services.WindowsPreferences.HasDesktopShortcut(), true);
        Pridevio.Launcher.Services.Motion.SetToggle(SoundsSettingButton, _localSettings.Sounds, true);
    }

    /// <summary>
    /// Returns true only when the API call completes. No client or token means false without a
    /// notification. Every exception type, cancellation included, becomes false, and quiet only
    /// suppresses the error notice.
    /// </summary>
    private async Task<bool> SaveAccountSettingsAsync(object value, bool quiet = false)
    {
        if (_platformApi is null || _platformAccessToken is null)
        {
            return false;
        }

        try
        {
            await _platformApi.UpdateSettingsAsync(value, _platformAccessToken, _lifetimeCancellation.Token);
            return true;
        }
        catch (Exception)
        {
            if (!quiet)
            {
                ShowNotification(NotificationKind.Error, "Preferência não salva", "Não foi possível sincronizar a configuração.", true);
            }

            return false;
        }
    }

    /// <summary>
    /// The account is updated first and the Windows startup entry second. If Windows refuses the
    /// change, the account keeps the new value while the toggle still shows the old state.
    /// </summary>
    private async void ToggleStartup_Click(object sender, RoutedEventArgs e)
    {
        _sounds.Play(Pridevio.Launcher.Services.SoundCue.Toggle);
        bool next = !Pridevio.Launcher.Services.WindowsPreferences.StartsWithWindows();
        if (!await SaveAccountSettingsAsync(new { startWithComputer = next }))
        {
            return;
        }

        try
        {
            Pridevio.Launcher.Services.WindowsPreferences.SetStartsWithWindows(next);
            RefreshPreferenceLabels();
        }
        catch (Exception) { ShowNotification(NotificationKind.Error, "Não foi possível alterar", "O Windows não permitiu alterar a inicialização.", true); }
    }
    /// <summary>
    /// The field only flips after the server accepts the change, so a failed save leaves the toggle
    /// as it was.
    /// </summary>
    private async void ToggleNotifications_Click(object sender, RoutedEventArgs e)
    {
        _sounds.Play(Pridevio.Launcher.Services.SoundCue.Toggle);
        bool next = !_notificationsEnabled;
        if (await SaveAccountSettingsAsync(new { desktopNotifications = next }))
        {
            _notificationsEnabled = next;
            RefreshPreferenceLabels();
        }
    }
    /// <summary>
    /// The account save must succeed before the local record changes. A local write failure after
    /// that leaves the field changed in memory, and the toggle is not redrawn.
    /// </summary>
    private async void ToggleAutoLogin_Click(object sender, RoutedEventArgs e)
    {
        _sounds.Play(Pridevio.Launcher.Services.SoundCue.Toggle);
        bool next = !_localSettings.AutoLogin;
        if (!await SaveAccountSettingsAsync(new { autoLogin = next }))
        {
            return;
        }

        try
        {
            _localSettings = _localSettings with { AutoLogin = next };
            await _settingsStore.WriteAsync(_localSettings, _lifetimeCancellation.Token);
            RefreshPreferenceLabels();
        }
        catch (Exception) { ShowNotification(NotificationKind.Warning, "Preferência local não salva", "Tente novamente.", true); }
    }
    /// <summary>
    /// Sounds are purely local: the state flips and shows immediately, before the write. A failed
    /// write leaves the in-memory value changed.
    /// </summary>
    private async void ToggleSounds_Click(object sender, RoutedEventArgs e)
    {
        bool next = !_localSettings.Sounds;
        _localSettings = _localSettings with { Sounds = next };
        _sounds.Enabled = next;
        Pridevio.Launcher.Services.Motion.SetToggle(SoundsSettingButton, next, true);
        if (next)
        {
            // The cue is played only when turning sounds on, after _sounds.Enabled is set, so
            // turning them off is silent.
            _sounds.Play(Pridevio.Launcher.Services.SoundCue.Toggle);
        }

        try
        {
            await _settingsStore.WriteAsync(_localSettings, _lifetimeCancellation.Token);
        }
        catch (OperationCanceledException) { }
        catch (Exception) { ShowNotification(NotificationKind.Warning, "Preferência local não salva", "Tente novamente.", true); }
    }

    private void QuitLauncher_Click(object sender, RoutedEventArgs e) => ExitLauncher();

    private async void CreateShortcut_Click(object sender, RoutedEventArgs e)
    {
        _sounds.Play(Pridevio.Launcher.Services.SoundCue.Toggle);
        try
        {
            // The shortcut is changed on disk before the account is told. The sync result is
            // ignored, so the toggle follows the disk state even if the save fails and its error
            // notice appears.
            bool create = !Pridevio.Launcher.Services.WindowsPreferences.HasDesktopShortcut();
            if (create) { Pridevio.Launcher.Services.WindowsPreferences.CreateDesktopShortcut(); }
            else { Pridevio.Launcher.Services.WindowsPreferences.RemoveDesktopShortcut(); }
            await SaveAccountSettingsAsync(new { desktopShortcut = create });
            Pridevio.Launcher.Services.Motion.SetToggle(ShortcutSettingButton, create, true);
        }
        catch (Exception) { ShowNotification(NotificationKind.Error, "Atalho não alterado", "Não foi possível criar ou remover o atalho.", true); }
    }

    /// <summary>
    /// The build probe runs against the directory of the found client executable. A null build
    /// gives a "not identified" message rather than an error.
    /// </summary>
    private async void ShowMtaStatus_Click(object sender, RoutedEventArgs e)
    {
        if (!_mtaClient.TryFindClient(out string clientPath))
        {
            ShowNotification(NotificationKind.Warning, "MTA não encontrado", "Instale o Multi Theft Auto para jogar.", true);
            return;
        }
        int? build = await new Pridevio.Launcher.Platform.MtaBuildProbe().GetBuildAsync(Path.GetDirectoryName(clientPath), _lifetimeCancellation.Token);
        ShowNotification(NotificationKind.Success, "Multi Theft Auto", build is null ? "Build não identificada." : $"Build detectada: {build}.", true);
    }

    /// <summary>
    /// Looks in RootGrid resources first, then application resources. It returns null when the key
    /// is missing or the value is not a T.
    /// </summary>
    private T? Res<T>(string key) where T : class
        => (RootGrid.Resources.TryGetValue(key, out var local) ? local
            : Microsoft.UI.Xaml.Application.Current.Resources.TryGetValue(key, out var global) ? global : null) as T;
    /// <summary>
    /// Does nothing unless a catalog is loaded and SettingsLegalPanel is visible. The inventory is
    /// loaded on the thread pool, and a load failure leaves the current list unchanged.
    /// </summary>
    private async Task RefreshInstalledServersAsync()
    {
        if (_catalog is null || SettingsLegalPanel.Visibility != Visibility.Visible)
        {
            return;
        }

        Pridevio.Launcher.Platform.ManifestInventory inventory;
        try
        {
            inventory = await Task.Run(() => InstalledStore().LoadInventoryAsync(_lifetimeCancellation.Token));
        }
        catch (Exception)
        {
            return;
        }

        // Keeps the panel's first child and removes every later one before rebuilding.
        while (InstalledServersPanel.Children.Count > 1)
        {
            InstalledServersPanel.Children.RemoveAt(1);
        }

        (Pridevio.Launcher.Contracts.LauncherProduct Product, Pridevio.Launcher.Platform.InstalledManifest[] Entries)[] servers = _catalog.Products.Select(product =>
            (product, inventory.Entries.Where(entry => string.Equals(entry.ProductId, product.Id, StringComparison.OrdinalIgnoreCase) && entry.Manifest.Package?.InstallMode == "FILES").ToArray()))
            .Where(item => item.Item2.Length > 0)
            .ToArray();
        // Only products with at least one manifest in FILES install mode are listed. The
        // product-id match ignores case.
        if (servers.Length == 0)
        {
            InstalledServersPanel.Children.Add(Row("Nenhum servidor instalado", "Os servidores que você instalar aparecem aqui, com opção de verificar e desinstalar."));
            return;
        }

        foreach ((Pridevio.Launcher.Contracts.LauncherProduct product, Pridevio.Launcher.Platform.InstalledManifest[] entries) in servers)
        {
            // Totals span all manifests of a product. Example: manifests with 3 and 5 files give
            // "8 arquivos". The version shown is the first non-blank version among them, and it is
            // omitted when none exists.
            int files = entries.Sum(entry => entry.Manifest.Files?.Count ?? 0);
            long totalSize = entries.Sum(entry => entry.Manifest.Files?.Sum(file => file.Size) ?? 0);
            string version = entries.Select(entry => entry.Manifest.Version).FirstOrDefault(value => !string.IsNullOrWhiteSpace(value));
            string status = $"{(version is null ? "" : "Versão " + version + " · ")}{files:N0} arquivos · {FormatSize(totalSize)}";
            var actions = new StackPanel { Orientation = Orientation.Horizontal, Spacing = 10 };
            // The product id travels in the button's Tag, which VerifyServer_Click and
            // UninstallServer_Click read back.
            actions.Children.Add(ActionButton("Verificar", product.Id, VerifyServer_Click));
            actions.Children.Add(ActionButton("Desinstalar", product.Id, UninstallServer_Click));
            InstalledServersPanel.Children.Add(Row(product.Name ?? product.Id, status, actions));
        }
    }
    private Button ActionButton(string text, string productId, RoutedEventHandler click)
    {
        var button = new Button
        {
            Content = text,
            Tag = productId
        };
        // Without the style resource the button keeps its default style.
        if (Res<Style>("PridevioSettingsActionButtonStyle") is { } style)
        {
            button.Style = style;
        }
        button.Click += click;
        return button;
    }
    /// <summary>
    /// Builds one settings card. The text and the optional actions share a single Grid cell, with
    /// the actions right-aligned over it.
    /// </summary>
    private Border Row(string title, string subtitle, UIElement? actions = null)
    {
        var titleFont = Res<Microsoft.UI.Xaml.Media.FontFamily>("PridevioBoldFont");
        var subtitleFont = Res<Microsoft.UI.Xaml.Media.FontFamily>("PridevioMediumFont");
        var copy = new StackPanel { Margin = new Thickness(20, 0, 0, 0), VerticalAlignment = VerticalAlignment.Center, Spacing = 6 };
        copy.Children.Add(new TextBlock
        {
            Text = title, FontSize = 15,
            FontFamily = titleFont,
            Foreground = new Microsoft.UI.Xaml.Media.SolidColorBrush(Windows.UI.Color.FromArgb(255, 235, 235, 235))
        });
        copy.Children.Add(new TextBlock { Text = subtitle, FontSize = 13, FontFamily = subtitleFont, Foreground = new Microsoft.UI.Xaml.Media.SolidColorBrush(Windows.UI.Color.FromArgb(255, 204, 204, 204)), TextTrimming = TextTrimming.CharacterEllipsis });
        var content = new Grid(); content.Children.Add(copy);
        // Actions that are not a FrameworkElement are ignored and never added.
        if (actions is FrameworkElement element)
        {
            element.HorizontalAlignment = HorizontalAlignment.Right;
            element.VerticalAlignment = VerticalAlignment.Center;
            element.Margin = new Thickness(0, 0, 13, 0);
            content.Children.Add(element);
        }
        return new Border
        {
            Background = new Microsoft.UI.Xaml.Media.SolidColorBrush(Windows.UI.Color.FromArgb(38, 134, 134, 134)),
            CornerRadius = new CornerRadius(10), MinHeight = 65, Child = content
        };
    }
    /// <summary>
    /// Matches the id with ordinal, case-sensitive equality, unlike the case-insensitive inventory
    /// match. Returns null when the library has no such item.
    /// </summary>
    private HomeProductItem? FindProduct(string productId) =>
        LibraryList.Items.OfType<HomeProductItem>().FirstOrDefault(item => item.Product.Id == productId);

    /// <summary>
    /// Verification reuses the normal install flow. The product is selected first, with
    /// _settingCatalogSelection set so the selection change is marked as coming from code. Then
    /// settings close, the installation modal opens on the existing-install choice, and
    /// installation runs only if optional package preparation returns true.
    /// </summary>
    private async void VerifyServer_Click(object sender, RoutedEventArgs e)
    {
        if (sender is not FrameworkElement { Tag: string productId } || FindProduct(productId) is not { } item)
        {
            return;
        }

        if (_installationCancellation is not null)
        {
            ShowNotification(NotificationKind.Warning, "Instalação em andamento", "Espere a instalação atual terminar.", true);
            return;
        }

        // Selection and product loading are skipped when this item is already the selected one.
        if (!ReferenceEquals(_selectedProduct, item))
        {
            _settingCatalogSelection = true;
            LibraryList.SelectedItem = item;
            _settingCatalogSelection = false;
            await SelectProductAsync(item);
        }
        HideSettingsImmediately();
        OpenInstallationModal(item);
        ChooseExistingInstall_Click(sender, e);
        if (await PrepareOptionalPackagesAsync())
        {
            await RunInstallationAsync();
        }
    }

    private async void UninstallServer_Click(object sender, RoutedEventArgs e)
    {
        // Uninstall is refused while the game client runs or an installation is active, and it
        // needs the user's confirmation.
        if (sender is not Control { Tag: string productId } button ||
            FindProduct(productId) is not { } item)
        {
            return;
        }

        string name = item.Product.Name ?? productId;
        if (_mtaClient.HasRunningClient())
        {
            ShowNotification(NotificationKind.Warning, "MTA aberto", "Feche o Multi Theft Auto antes de desinstalar.", true);
            return;
        }

        if (_installationCancellation is not null)
        {
            ShowNotification(NotificationKind.Warning, "Instalação em andamento", "Espere a instalação atual terminar.", true);
            return;
        }

        if (!await ConfirmActionAsync(
            $"Desinstalar {name}?",
            "Os arquivos deste servidor serão removidos deste computador. O MTA e os outros servidores não são afetados, e você pode instalar de novo quando quiser.",
            "Desinstalar",
            "Cancelar"))
        {
            return;
        }

        // The button stays disabled for the whole uninstall, and the outer finally re-enables it
        // on every path.
        button.IsEnabled = false;
        try
        {
            // The downloader gets a fixed host allow-list policy and is disposed in the inner
            // finally whether the uninstall succeeds or throws.
            var downloader = new Pridevio.Launcher.Platform.SecureDownloader(new Pridevio.Launcher.Platform.TrustedDownloadPolicy(new[]
            {
                "api.game-portal.example", "cdn.game-portal.example"
            }));
            try
            {
                var token = _lifetimeCancellation.Token;
                // The uninstall runs on the thread pool with the lifetime token. The result
                // reports removed files, and files kept because they were modified.
                var result = await Task.Run(() =>
                    Pridevio.Launcher.Platform.ServerUninstaller.UninstallAsync(productId, InstalledStore(), new Pridevio.Launcher.Platform.PackageInstaller(downloader), token), token);
                ShowNotification(
                    NotificationKind.Success,
                    "Servidor desinstalado",
                    $"{name}: {result.FilesRemoved:N0} arquivos removidos" +
                        (result.FilesKept > 0 ? $"; {result.FilesKept:N0} mantidos por terem sido alterados por você." : "."),
                    true);
            }
            finally
            {
                downloader.Dispose();
            }
        }
        catch (OperationCanceledException)
        {
        }
        catch (Exception exception)
        {
            // InstallationErrors.MessageFor turns the exception into the notification text.
            ShowNotification(
                NotificationKind.Error,
                "Não foi possível desinstalar",
                Pridevio.Launcher.Platform.InstallationErrors.MessageFor(exception),
                true);
        }
        finally
        {
            button.IsEnabled = true;
        }

        // Cache cleanup and refresh run after success, failure and cancellation alike, so the UI
        // re-reads the disk state either way.
        _installCache.Remove(productId);
        _lastPrimary.Remove(productId);
        await RefreshInstalledServersAsync();
        if (_selectedProduct is { } selectedProduct)
        {
            // The current selection is refreshed even when a different product was uninstalled.
            await UpdatePlatformSelectionAsync(selectedProduct.Product.Id);
        }
    }

    /// <summary>
    /// Any exception here leaves _trayIcon null. That disables close-to-tray in OnAppWindowClosing,
    /// as well as balloon notices and tray state updates.
    /// </summary>
    private void InitializeTray()
    {
        try
        {
            string iconPath = Path.Combine(AppContext.BaseDirectory, "Assets", "PridevioLauncher.ico");
            var menu = new System.Windows.Forms.ContextMenuStrip();
            // WinForms menu events arrive outside the XAML dispatcher, so every handler queues its
            // work onto DispatcherQueue. The Play item starts hidden until UpdateTrayState allows
            // it.
            _trayPlay = new System.Windows.Forms.ToolStripMenuItem("Jogar", null, (_, _) =>
                DispatcherQueue.TryEnqueue(() => { ShowFromTray(); _ = HandlePrimaryActionAsync(); }))
            {
                Visible = false
            };
            menu.Items.Add(_trayPlay);
            menu.Items.Add("Abrir Pridevio Launcher", null, (_, _) => DispatcherQueue.TryEnqueue(ShowFromTray));
            menu.Items.Add("Sair", null, (_, _) => DispatcherQueue.TryEnqueue(ExitLauncher));
            _trayIcon = new System.Windows.Forms.NotifyIcon
            {
                Icon = File.Exists(iconPath) ? new System.Drawing.Icon(iconPath) : System.Drawing.SystemIcons.Application,
                Text = "Pridevio Launcher",
                ContextMenuStrip = menu,
                Visible = true
            };
            _trayIcon.DoubleClick += (_, _) => DispatcherQueue.TryEnqueue(ShowFromTray);
            _trayIcon.BalloonTipClicked += (_, _) => DispatcherQueue.TryEnqueue(ShowFromTray);
            // The closing hook is attached only if tray setup succeeded up to this point.
            _appWindow.Closing += OnAppWindowClosing;
            // With --minimized the window hides once RootGrid has loaded, and the tray icon stays
            // available.
            if (Environment.GetCommandLineArgs().Contains("--minimized", StringComparer.OrdinalIgnoreCase))
            {
                RootGrid.Loaded += (_, _) => _appWindow.Hide();
            }
        }
        catch (Exception)
        {
            _trayIcon = null;
        }
    }

    /// <summary>
    /// Closing becomes hiding unless ExitLauncher set _exitRequested or no tray icon exists. The
    /// one-time hint is shown on the first hide only.
    /// </summary>
    private void OnAppWindowClosing(Microsoft.UI.Windowing.AppWindow sender, Microsoft.UI.Windowing.AppWindowClosingEventArgs args)
    {
        if (_exitRequested || _trayIcon is null)
        {
            return;
        }

        args.Cancel = true;
        sender.Hide();
        if (!_localSettings.TrayHintShown)
        {
            _localSettings = _localSettings with { TrayHintShown = true };
            NotifyInTray("O Pridevio Launcher continua aberto na bandeja", "Para fechar de verdade, use Sair no menu da bandeja ou as configurações.");
            // The write is not awaited. The continuation observes any fault or cancellation so it
            // is not left unobserved.
            _ = _settingsStore.WriteAsync(_localSettings, _lifetimeCancellation.Token).ContinueWith(_ => { }, TaskScheduler.Default);
        }
    }

    private void ShowFromTray()
    {
        _appWindow.Show();
        Activate();
    }

    private void ExitLauncher()
    {
        // The flag must be set before Close so OnAppWindowClosing lets the window actually close.
        _exitRequested = true;
        Close();
    }

    private void NotifyInTray(string title, string message)
    {
        if (_trayIcon is null)
        {
            return;
        }

        _trayIcon.BalloonTipTitle = title;
        _trayIcon.BalloonTipText = message;
        // The balloon timeout is given as 5000 milliseconds.
        _trayIcon.ShowBalloonTip(5000);
    }

    private void UpdateTrayState(string tooltip, bool canPlay)
    {
        if (_trayIcon is null)
        {
            return;
        }

        // Keeps the tooltip at 63 characters at most. Example: a 70-character text becomes its
        // first 62 characters plus an ellipsis.
        _trayIcon.Text = tooltip.Length > 63 ? tooltip[..62] + "…" : tooltip;
        if (_trayPlay is not null)
        {
            // Shows the tray Play entry only when playing is possible.
            _trayPlay.Visible = canPlay;
        }
    }
}
