/*
 * Hosts the launcher window's startup, sign-in and window-sizing logic. The constructor wires
 * events, window chrome and the tray, then defers work to MainWindow_Loaded, which reads stored
 * settings, loads configuration, builds the API client, caches and authentication workflow, checks
 * for a launcher update and then either restores the session or shows the login view. Sign-in goes
 * from credentials to either an immediate session or a six-box two-factor step. Window sizes start
 * as design sizes, are scaled by the user's size setting and the monitor DPI, and are redone when
 * the DPI changes. Every async call shares _lifetimeCancellation, which the Closed handler
 * cancels, and guard flags keep paired change handlers from re-entering each other.
 */
using Pridevio.Launcher.Infrastructure;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text.Json;
using System.Threading;
using Microsoft.UI;
using Microsoft.UI.Dispatching;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Input;
using Microsoft.UI.Xaml.Media;
using Microsoft.UI.Xaml.Media.Imaging;
using Microsoft.UI.Windowing;
using WinFormsTray = System.Windows.Forms;
using Windows.Storage;
using Pridevio.Launcher.Configuration;
using Pridevio.Launcher.Contracts;
using Pridevio.Launcher.Features.Authentication;
using Pridevio.Launcher.Platform;
using Pridevio.Launcher.Features.Notifications;
using Pridevio.Launcher.Services;
using Windows.System;
using Windows.UI;
using WinRT.Interop;
using Windows.Graphics;
using System.Runtime.InteropServices;
using Microsoft.Win32;
using Path = System.IO.Path;
using File = System.IO.File;

namespace Pridevio.Launcher;

public sealed partial class MainWindow : Window
{
    /// <summary>
    /// Hides the icon before disposing it, and disposes the context menu first; nulling the field
    /// makes later calls no-ops, so this can run more than once.
    /// </summary>
    private void DisposeTray()
    {
        if (_trayIcon is null) return;
        _trayIcon.Visible = false;
        _trayIcon.ContextMenuStrip?.Dispose();
        _trayIcon.Dispose();
        _trayIcon = null;
    }

    /// <summary>
    /// Holds the defaults only until MainWindow_Loaded replaces it with the stored settings.
    /// </summary>
    private LauncherSettings _localSettings = LauncherSettings.Default;
    private bool _notificationsEnabled = true;
    /// <summary>
    /// These dictionaries compare keys with OrdinalIgnoreCase, so keys that differ only in letter
    /// case share one entry.
    /// </summary>
    private Dictionary<string, string> _preferredChannels = new(StringComparer.OrdinalIgnoreCase);
    private Dictionary<string, string[]> _optionalSelections = new(StringComparer.OrdinalIgnoreCase);
    private string _primaryAction = "unavailable";
    private readonly Stopwatch _clock = Stopwatch.StartNew();
    private string _shownChannels = "";
    private readonly Dictionary<string, InstallCheck> _installCache = new(StringComparer.OrdinalIgnoreCase);
    /// <summary>
    /// Starts at count 0, so any WaitAsync blocks until something calls Release.
    /// </summary>
    private readonly SemaphoreSlim _platformWake = new(0);
    private readonly Dictionary<string,string> _channelStates = new(StringComparer.OrdinalIgnoreCase);
    /// <summary>
    /// Its token goes to the startup, login, two-factor and logout calls; the Closed handler
    /// cancels it so pending work stops with the window.
    /// </summary>
    private readonly CancellationTokenSource _lifetimeCancellation = new();
    private readonly ISoundService _sounds = new SoundService();
    private readonly LauncherSettingsStore _settingsStore = new();
    private readonly MtaClientLauncher _mtaClient = new();
    private readonly Dictionary<string,HomeNewsItem[]> _newsCache = new(StringComparer.OrdinalIgnoreCase);
    private readonly Dictionary<string,(Button[] Authentic,Button[] Official)> _socialCache = new(StringComparer.OrdinalIgnoreCase);
    private readonly Dictionary<string,(string Label,string Version,string Kind,bool Blocked)> _lastPrimary = new(StringComparer.OrdinalIgnoreCase);
    private readonly Dictionary<string, SvgImageSource> _tabIcons = [];

    public MainWindow()
    {
        // Must run first, because every named element used below exists only after the XAML is
        // loaded.
        InitializeComponent();
        ChannelSelector.SelectionChanged += (_, _) => ChannelSelector_SelectionChanged();
        foreach (var sizeButton in new[] { SettingsSmallButton, SettingsMediumButton, SettingsLargeButton }) sizeButton.Click += SettingsSize_Click;
        NewsList.PointerWheelChanged += NewsList_PointerWheelChanged;
        RootGrid.KeyDown += RootGrid_KeyDown;
        LanguageDropdown.ItemsSource = new object[] { "Português" };
        LanguageDropdown.SelectedItem = "Português";
        Motion.AttachHover(FeaturedNewsButton, 1.012f, .99f); Motion.AttachHover(ProfileSettingsButton, 1.08f, .92f);
        // Starts the loading bar animation at once, because the loading view is visible at
        // construction; the callback below restarts or stops it whenever that view's visibility
        // changes.
        Motion.PingPong(LoadingBarFill, 194f, 1100);
        LoadingView.RegisterPropertyChangedCallback(UIElement.VisibilityProperty,(_,_)=>{
            if(LoadingView.Visibility==Visibility.Visible)Motion.PingPong(LoadingBarFill,194f,1100);
            else Motion.StopPingPong(LoadingBarFill);});
        Motion.SetProgress(InstallLiveFill,0,false);
        Motion.AttachHover(ChooseAutomaticCard, 1.02f, .975f); Motion.AttachHover(ChooseExistingCard, 1.02f, .975f);
        foreach (var setting in new[] { StartupSettingButton, NotificationSettingButton, AutoLoginSettingButton, ShortcutSettingButton, SoundsSettingButton }) Motion.AttachHover(setting, 1.06f, .93f);
        NewsList.ItemContainerStyle = (Style)RootGrid.Resources["PridevioNewsListItemStyle"];
        _notifications = new InAppNotificationService(NotificationHost,_sounds);
        // Converts the native window handle to a window id and then to an AppWindow; the icon,
        // chrome and resize calls below all depend on this field being set.
        _appWindow = AppWindow.GetFromWindowId(Win32Interop.GetWindowIdFromWindow(WindowNative.GetWindowHandle(this)));
        _appWindow.Changed += OnAppWindowChanged;
        ConfigureWindowIcon();
        ExtendsContentIntoTitleBar = true;
        // With content extended into the title bar, AppTitleBar becomes the drag region in place
        // of the system caption.
        SetTitleBar(AppTitleBar);
        ConfigureWindowChrome();
        InitializeTray();
        // On close, cancels every running operation before disposing the notifications, tray and
        // sounds, so no callback touches them afterwards.
        Closed += (_, _) => { _lifetimeCancellation.Cancel(); _queueCancellation?.Cancel(); _installationCancellation?.Cancel();
            _productSelectionCancellation?.Cancel(); _productSelectionCancellation?.Dispose(); _playLaunchCancellation?.Cancel(); _playLaunchCancellation?.Dispose(); _notifications?.Dispose(); DisposeTray(); _sounds.Dispose(); };
        // Startup waits for Loaded, so the visual tree exists before any view is shown or resized.
        RootGrid.Loaded += MainWindow_Loaded;
    }
    private void RootGrid_KeyDown(object sender, KeyRoutedEventArgs e)
    {
        // Escape closes one layer per press, in priority order: the channel selector, then the
        // installation overlay, then settings.
        if (e.Key is not VirtualKey.Escape || e.Handled) return;
        if (ChannelSelector.IsOpen)
        {
            ChannelSelector.Close();
            e.Handled = true;
            return;
        }

        if (InstallationOverlay.Visibility == Visibility.Visible)
        {
            // The overlay closes only when no installation is running; the key is still marked
            // handled, so Escape cannot close settings behind a running install.
            if (_installationCancellation is null) InstallationCloseButton_Click(this, null!);
            e.Handled = true;
            return;
        }

        if (SettingsOverlay.Visibility == Visibility.Visible)
        {
            SettingsCloseButton_Click(this, null!);
            e.Handled = true;
        }
    }

    private void ConfigureWindowChrome()
    {
        // Without an overlapped presenter the window keeps its default chrome and size.
        if (_appWindow.Presenter is not OverlappedPresenter presenter) return;
        // Keeps the border but drops the system title bar, because the content draws its own; the
        // window is then fixed-size, minimizable and not maximizable.
        presenter.SetBorderAndTitleBar(true, false);
        presenter.IsResizable = false;
        presenter.IsMaximizable = false;
        presenter.IsMinimizable = true;
        ResizeWindow(GetWindowSize(LoadingWindowSize));
    }

    private void ConfigureWindowIcon()
    {
        var iconPath = System.IO.Path.Combine(AppContext.BaseDirectory,"Assets","PridevioLauncher.ico");
        // The icon is optional; when the file is missing beside the binaries, the default icon
        // stays.
        if (File.Exists(iconPath)) _appWindow.SetIcon(iconPath);
    }

    private SizeInt32 GetWindowSize(SizeInt32 designSize)
    {
        // Design sizes are in 100%-scale units. For example, 1000x700 with the Medium setting
        // becomes 1200x840 before the monitor scale is applied.
        var factor = _launcherWindowSize switch { LauncherWindowSize.Medium => 1.2, LauncherWindowSize.Large => 1.4, _ => 1.0 };
        // Rounds rather than truncates, so 333 at Medium gives 399.6, which becomes 400.
        return new((int)Math.Round(designSize.Width * factor),(int)Math.Round(designSize.Height * factor));
    }

    // DPI do monitor em que a janela está (96 = 100%), obtido por uma chamada unmanaged.
    // Se falhar, fica o fallback de 1,0.
    private double MonitorScale()
    {
        var dpi = GetDpiForWindow(WindowNative.GetWindowHandle(this));
        // For example, 144 DPI gives a scale of 1.5 and 120 DPI gives 1.25.
        return dpi == 0 ? 1 : dpi / 96d;
    }

    // O alvo é convertido em pixels físicos pelo DPI real da janela e, se não couber na área de
    // trabalho, é escalado para caber (com mínimo utilizável), e só então posicionado. O recentre
    // é opt-in para não "pular" ao redimensionar via OnAppWindowChanged.
    private void ResizeWindow(SizeInt32 requestedSize, bool recenter = true)
    {
        // Stored so OnAppWindowChanged can redo the same design size when the DPI changes.
        _lastRequestedSize = requestedSize;
        // Recording the DPI used here lets the change handler react only when the DPI actually
        // differs.
        var scale = MonitorScale(); _lastDpi = GetDpiForWindow(WindowNative.GetWindowHandle(this));
        var area = DisplayArea.GetFromWindowId(_appWindow.Id, DisplayAreaFallback.Primary).WorkArea;
        var physicalWidth = requestedSize.Width * scale; var physicalHeight = requestedSize.Height * scale;
        // Leaves a 16-pixel margin. For example, 1200x840 at scale 1.0 on a 1366x728 work area
        // gives a width fit of 1.125 and a height fit of about 0.848, so the window shrinks to
        // about 1017x712.
        var widthFit = Math.Max(0.1d, (area.Width - 16) / physicalWidth); var heightFit = Math.Max(0.1d, (area.Height - 16) / physicalHeight);
        // Capping at 1 means a window is only ever shrunk to fit, never enlarged past the
        // requested size.
        var fit = Math.Min(1, Math.Min(widthFit, heightFit));
        // The 320x220 minimum applies even when it is larger than the work area.
        var target = new SizeInt32(Math.Max(320, (int)Math.Floor(physicalWidth * fit)),
            Math.Max(220, (int)Math.Floor(physicalHeight * fit)));
        // Marks the window's own Resize and Move so OnAppWindowChanged ignores them; the finally
        // clears the flag even if a call throws.
        _resizing = true;
        try
        {
            _appWindow.Resize(target);
            // Without recentring, the current position is clamped into the work area; the Math.Max
            // keeps the clamp's upper bound from falling below its lower bound when the window is
            // wider or taller than the area.
            var x = recenter ? area.X + Math.Max(0,(area.Width - target.Width) / 2) : Math.Clamp(_appWindow.Position.X, area.X, Math.Max(area.X, area.X + area.Width - target.Width));
            var y = recenter ? area.Y + Math.Max(0,(area.Height - target.Height) / 2) : Math.Clamp(_appWindow.Position.Y, area.Y, Math.Max(area.Y, area.Y + area.Height - target.Height));
            _appWindow.Move(new PointInt32(x,y));
        }
        finally { _resizing = false; }
    }

    private void OnAppWindowChanged(AppWindow sender, AppWindowChangedEventArgs args)
    {
        // Skips the window's own resizes, events before the first ResizeWindow, and changes that
        // moved or resized nothing.
        if (_resizing || _lastRequestedSize.Width == 0 || (!args.DidPositionChange && !args.DidSizeChange)) return;
        // Acts only on a real DPI change, such as a move to a monitor with a different scale; a
        // zero DPI from a failed call is ignored.
        var dpi = GetDpiForWindow(WindowNative.GetWindowHandle(this)); if (dpi == 0 || dpi == _lastDpi) return; _lastDpi = dpi;
        // Queued on the dispatcher so the resize runs after this Changed callback returns, not
        // inside it.
        DispatcherQueue.TryEnqueue(new Microsoft.UI.Dispatching.DispatcherQueueHandler(() =>
        {
            ResizeWindow(_lastRequestedSize,false);
            var selectedProduct = _selectedProduct;
            // When the home view is showing, re-runs SelectProductAsync for the current product
            // and discards the returned task.
            if(selectedProduct is not null && _homeShown)_=SelectProductAsync(selectedProduct);
        }));
    }

    private async void MainWindow_Loaded(object sender, RoutedEventArgs eventArgs)
    {
        try
        {
            var saved=await _settingsStore.ReadAsync(_lifetimeCancellation.Token);

            var settings=saved;
            // Marks the size as chosen and saves it; a failed write is ignored so startup goes on
            // with the in-memory settings.
            if(settings.SizeChosen!=true){settings=settings with{SizeChosen=true};try{await _settingsStore.WriteAsync(settings,_lifetimeCancellation.Token);}catch(Exception){}}
            _localSettings=settings; _sounds.Enabled = settings.Sounds;
            // Applies the stored size setting before the loading view plays its entrance.
            _launcherWindowSize=settings.WindowSize; ResizeWindow(GetWindowSize(LoadingWindowSize));
            _sounds.Play(SoundCue.Startup); AnimateEntrance(LoadingView);
            _configuration = LauncherConfigurationLoader.Load();
            InitializePlatform(_configuration!);
            // A path saved in the user's settings wins; the configured path is used only when none
            // is saved.
            _mtaClient.SetPreferredExecutablePath(settings.MtaExecutablePath ?? _configuration.PreferredMtaExecutablePath);
            _api = new PridevioApiClient(_configuration);
            _catalogCache = new LauncherCatalogCache();
            _imageCache = new LauncherImageCache(_configuration.ApiBaseUri);
            // One session store is shared by the login workflow and the session renewer.
            var store = new SecureSessionStore();
            _authentication = new AuthenticationWorkflow(_api, store);
            _sessionRenewer = new SessionRenewer(_api, store);
            ConfigureSessionRenewal();
            LoginVersionText.Text = AuthenticatedVersionText.Text = LoadingVersionText.Text = _configuration.VersionLabel;
            LoadingStatusText.Text = "Verificando atualizações...";
            // When the update check returns false, startup stops here and neither the login nor
            // the home view is shown.
            if(!await CheckLauncherUpdateAsync(true)) return; LoadingStatusText.Text = "Validando sessão...";
            if(settings.AutoLogin) await RestoreSessionAsync(); else ShowLogin();
        }
        catch (LauncherConfigurationException exception) { ShowLogin(); ShowNotification(NotificationKind.Error, "Configuração inválida", exception.Message, true); }
        catch (PridevioApiException exception) { ShowLogin(); ShowNotification(NotificationKind.Error, GetApiErrorTitle(exception), MapApiError(exception), true); }
        catch (JsonException) { ShowLogin(); ShowNotification(NotificationKind.Error, "API incompatível", "O endereço configurado não respondeu como a API do Pridevio.", true); }
        catch (Exception exception) { WriteStartupDiagnostic(exception); ShowLogin(); ShowNotification(NotificationKind.Error, "Falha ao iniciar", "Não foi possível iniciar o launcher. Consulte o diagnóstico local ou tente novamente.", true); }
    }

    /// <summary>
    /// Exceptions other than the ones caught here reach the caller, where MainWindow_Loaded's
    /// handlers show login with an error.
    /// </summary>
    private async Task RestoreSessionAsync()
    {
        try
        {
            var (outcome,session) = await RequireAuthentication().RestoreAsync(_lifetimeCancellation.Token);
            // Anything other than a restored session, including Restored with a null session,
            // falls back to the login view; only InvalidSession adds the expired-session warning.
            if (outcome==RestoreOutcome.Restored && session is not null) ShowAuthenticated(session);
            else
            {
                ShowLogin();
                if(outcome==RestoreOutcome.InvalidSession) ShowNotification(NotificationKind.Warning, "Sessão expirada", "Entre novamente para continuar.", true);
            }
        }
        catch (TaskCanceledException)
        {
            // Caught before OperationCanceledException, from which it derives; this type gets the
            // timeout message, while other cancellations are ignored silently.
            ShowLogin();
            ShowNotification(NotificationKind.Error, "Tempo esgotado", "A API demorou para responder. Tente novamente.", true);
        }
        catch (OperationCanceledException) { }
        catch (HttpRequestException)
        {
            ShowLogin();
            ShowNotification(NotificationKind.Error, "API indisponível", "Verifique sua conexão e tente novamente.", true);
        }
    }

    /// <summary>
    /// Appends one line per failure to startup.log under
    /// LocalApplicationData\Pridevio\Launcher\logs, holding a UTC ISO 8601 timestamp, the exception
    /// type and the message, and no stack trace.
    /// </summary>
    private static void WriteStartupDiagnostic(Exception exception)
    {
        try
        {
            var directory=System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),"Pridevio","Launcher","logs");
            Directory.CreateDirectory(directory);
            // Newlines in the message are replaced so each record stays on one line.
            var safeMessage = exception.Message.Replace(Environment.NewLine, " ");
            var record=$"{DateTimeOffset.UtcNow:O} | {exception.GetType().FullName} | {safeMessage}";
            File.AppendAllText(System.IO.Path.Combine(directory,"startup.log"),record+Environment.NewLine);
        }
        catch{}
    }
    private async void LoginButton_Click(object sender, RoutedEventArgs eventArgs)
    {
        ClearError();
        var username=UserTextBox.Text.Trim(); var password=PasswordBox.Password;
        // Empty or whitespace-only input is rejected before any network call.
        if(string.IsNullOrWhiteSpace(username)||string.IsNullOrWhiteSpace(password)) { SetLoginInputsError(true); ShowNotification(NotificationKind.Warning, "Campos obrigatórios", "Informe usuário e senha para continuar.", true); return; }
        SetLoginBusy(true);
        try
        {
            var payload = await RequireAuthentication().StartLoginAsync(username, password, _lifetimeCancellation.Token);
            // The password is cleared as soon as the first step answers, whether or not a second
            // factor follows.
            ClearPassword();
            if (payload.TwoFactorRequired)
            {
                // A two-factor response without a token is treated as a failure and reaches the
                // generic catch below.
                if (string.IsNullOrWhiteSpace(payload.Token)) throw new InvalidOperationException();
                // Kept for TwoFactorButton_Click, which sends it with the six-digit code.
                _pendingTwoFactorToken = payload.Token;
                CredentialsPanel.Visibility = Visibility.Collapsed;
                TwoFactorPanel.Visibility = Visibility.Visible; LoginTitleText.Text="Quase lá"; LoginSubtitleText.Text="Protegemos sua conta Pridevio."; Otp1.Focus(FocusState.Programmatic);
            }
            else
            {
                // Passes the remember-session checkbox state when turning the login payload into a
                // session.
                var session = await RequireAuthentication().EstablishSessionAsync(payload, RememberSessionCheckBox.IsChecked == true, _lifetimeCancellation.Token);
                ShowAuthenticated(session); _sounds.Play(SoundCue.LoginSucceeded);
                ShowNotification(NotificationKind.Success, "Login realizado", "Sua sessão Pridevio está pronta.", false);
            }
        }
        catch (PridevioApiException exception) { SetLoginInputsError(true); ShowNotification(NotificationKind.Error, GetApiErrorTitle(exception), MapApiError(exception), true); }
        catch (HttpRequestException) { ShowNotification(NotificationKind.Error, "API indisponível", "Tente novamente em instantes.", true); }
        catch (TaskCanceledException) { ShowNotification(NotificationKind.Error, "Tempo esgotado", "A API demorou para responder. Tente novamente.", true); }
        catch (Exception) { ShowNotification(NotificationKind.Error, "Login não concluído", "Tente novamente em instantes.", true); }
        finally { SetLoginBusy(false); }
    }

    /// <summary>
    /// Returns a new array on each call; its order, Otp1 to Otp6, fixes each box's digit position.
    /// </summary>
    private TextBox[] OtpBoxes() => new[] { Otp1, Otp2, Otp3, Otp4, Otp5, Otp6 };
    private void Otp_TextChanged(object sender, TextChangedEventArgs e)
    {
        // _syncingOtp blocks the nested TextChanged events that the Text assignments below raise.
        if (_syncingOtp || sender is not TextBox box) return;
        var boxes = OtpBoxes(); var index = Array.IndexOf(boxes, box); if (index < 0) return;
        _syncingOtp = true;
        var digits = new string(box.Text.Where(char.IsAsciiDigit).ToArray());
        // Each box keeps only its first ASCII digit and spreads the rest forward. For example,
        // pasting "12 34" into the second box leaves 1, 2, 3 and 4 in boxes two to five, and
        // digits past the sixth box are dropped.
        box.Text = digits.Length == 0 ? "" : digits[..1];
        for (var offset = 1; offset < digits.Length && index + offset < boxes.Length; offset++) boxes[index + offset].Text = digits.Substring(offset, 1);
        // The six boxes are joined into the hidden code box that TwoFactorButton_Click reads.
        TwoFactorCodeTextBox.Text = string.Concat(boxes.Select(code => code.Text));
        _syncingOtp = false;
        // Focus moves past the last digit written, capped at the last box: four digits from index
        // 1 give Math.Min(5, 5), the sixth box.
        if (digits.Length > 0) boxes[Math.Min(index + digits.Length, boxes.Length - 1)].Focus(FocusState.Programmatic);
    }

    private void Otp_KeyDown(object sender, KeyRoutedEventArgs e)
    {
        if (sender is not TextBox box) return;
        if (e.Key is VirtualKey.Enter)
        {
            // Enter in any box submits the code through the same handler as the button.
            TwoFactorButton_Click(sender,new());
            e.Handled=true;return;
        }
        // Backspace in an empty box moves to the previous box and selects its digit, so the next
        // key replaces it.
        if (e.Key is not VirtualKey.Back || box.Text.Length > 0) return;
        var boxes=OtpBoxes(); var index=Array.IndexOf(boxes,box);
        if(index>0){boxes[index-1].Focus(FocusState.Programmatic);boxes[index-1].SelectAll();}
    }

    private async void TwoFactorButton_Click(object sender, RoutedEventArgs eventArgs)
    {
        ClearError();
        // The boxes accept only digits, so a length of 6 means every box is filled.
        if (string.IsNullOrWhiteSpace(_pendingTwoFactorToken) || TwoFactorCodeTextBox.Text.Length != 6) { ShowNotification(NotificationKind.Warning, "Código necessário", "Informe o código de 6 dígitos para continuar.", true); return; }
        SetLoginBusy(true);
        try
        {
            var payload = await RequireAuthentication().CompleteTwoFactorAsync(_pendingTwoFactorToken, TwoFactorCodeTextBox.Text, _lifetimeCancellation.Token);
            var session = await RequireAuthentication().EstablishSessionAsync(payload, RememberSessionCheckBox.IsChecked == true, _lifetimeCancellation.Token);
            // The token is cleared only after success, so a wrong code can be retried with the
            // same token.
            _pendingTwoFactorToken = null;
            ShowAuthenticated(session); _sounds.Play(SoundCue.LoginSucceeded);
            ShowNotification(NotificationKind.Success, "Login realizado", "Sua sessão Pridevio está pronta.", false);
        }
        catch (PridevioApiException exception) { ShowNotification(NotificationKind.Error, GetApiErrorTitle(exception), MapApiError(exception), true); }
        catch (HttpRequestException) { ShowNotification(NotificationKind.Error, "API indisponível", "Tente novamente em instantes.", true); }
        catch (TaskCanceledException) { ShowNotification(NotificationKind.Error, "Tempo esgotado", "A API demorou para responder. Tente novamente.", true); }
        catch (Exception) { ShowNotification(NotificationKind.Error, "Login não concluído", "Tente novamente em instantes.", true); }
        finally { SetLoginBusy(false); }
    }

    private void BackToLoginButton_Click(object sender, RoutedEventArgs eventArgs)
    {
        // Clears the two-factor token and all code boxes, then restores the credentials panel and
        // its titles.
        _pendingTwoFactorToken = null; TwoFactorCodeTextBox.Text = string.Empty;
        foreach (var box in OtpBoxes()) box.Text = string.Empty;
        TwoFactorPanel.Visibility = Visibility.Collapsed; CredentialsPanel.Visibility = Visibility.Visible;
        LoginTitleText.Text="Bem-vindo!"; LoginSubtitleText.Text="Entre em Maresias e faça a sua história."; ClearError();
    }

    private async void LogoutButton_Click(object sender, RoutedEventArgs eventArgs)
    {
        // Queued work is cancelled and the platform token dropped before logout is awaited.
        _queueCancellation?.Cancel();
        _platformAccessToken = null;
        await RequireAuthentication().LogoutAsync(_lifetimeCancellation.Token);
        HideSettingsImmediately();
        ShowLogin();
        ShowNotification(NotificationKind.Success, "Sessão encerrada", "Você saiu da sua conta com segurança.", true);
    }

    private void ShowPasswordButton_Click(object sender, RoutedEventArgs eventArgs)
    {
        _sounds.Play(SoundCue.Toggle);
        // Visible PasswordBox means the password is hidden now, so this click reveals it.
        var shouldShow = PasswordBox.Visibility == Visibility.Visible;
        // Copies the current password with the flag set, so the TextChanged handler does not write
        // it back.
        _syncingPassword = true;
        VisiblePasswordTextBox.Text = PasswordBox.Password;
        _syncingPassword = false;
        PasswordBox.Visibility = shouldShow ? Visibility.Collapsed : Visibility.Visible;
        VisiblePasswordTextBox.Visibility = shouldShow ? Visibility.Visible : Visibility.Collapsed;
        ToolTipService.SetToolTip(ShowPasswordButton, shouldShow ? "Ocultar senha" : "Mostrar senha");
        UpdatePasswordVisibilityIcon();
    }

    private void PasswordBox_PasswordChanged(object sender, RoutedEventArgs eventArgs)
    {
        // The two password controls mirror each other; the flag stops each copy from triggering
        // the reverse copy, while the error state is cleared on every edit.
        SetLoginInputsError(false);
        if (_syncingPassword) return;
        _syncingPassword = true;
        VisiblePasswordTextBox.Text = PasswordBox.Password;
        _syncingPassword = false;
    }

    private void VisiblePasswordTextBox_TextChanged(object sender, TextChangedEventArgs eventArgs)
    {
        SetLoginInputsError(false);
        if (_syncingPassword) return;
        _syncingPassword = true;
        PasswordBox.Password = VisiblePasswordTextBox.Text;
        _syncingPassword = false;
    }

    private void ShowLogin()
    {
        // Closes any overlay first, so the login view never opens under settings or an
        // installation.
        HideSettingsImmediately(); HideInstallationImmediately();
        // Back on the credentials panel with no code left, and the tray no longer offers "Jogar".
        BackToLoginButton_Click(this, null!); UpdateTrayState("Pridevio Launcher", false);
        ResizeWindow(GetWindowSize(LoginWindowSize));
        LoadingView.Visibility = Visibility.Collapsed;
        // Focus is queued on the dispatcher so it happens after the login view becomes visible.
        AuthenticatedView.Visibility = Visibility.Collapsed; LoginView.Visibility = Visibility.Visible; AnimateEntrance(LoginView); DispatcherQueue.TryEnqueue(() => UserTextBox.Focus(FocusState.Programmatic));
    }
}
