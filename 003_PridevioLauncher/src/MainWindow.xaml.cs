/*
 * Holds the state of a WinUI window: a native DPI lookup, the AppWindow, API clients and caches,
 * and the flags, counters, timestamps and cancellation sources that its members share.
 */
using System;
using System.Runtime.InteropServices;
using System.Threading;
using Windows.Graphics;
using Microsoft.UI.Windowing;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Media.Animation;
using Pridevio.Launcher.Configuration;
using Pridevio.Launcher.Contracts;
using Pridevio.Launcher.Features.Authentication;
using Pridevio.Launcher.Features.Notifications;
using Pridevio.Launcher.Infrastructure;
using Pridevio.Launcher.Platform;
using System.Windows.Forms;

namespace Pridevio.Launcher;

/// <summary>
/// Main shell for login/loading, then the selected server home.
/// </summary>
public sealed partial class MainWindow : Window
{
    /// <summary>
    /// Win32 call that returns the DPI of the window behind a native handle, where 96 means 100%
    /// scaling and 0 means the handle was not valid.
    /// </summary>
    [DllImport("user32.dll", EntryPoint = "GetDpiForWindow")]
    private static extern uint GetDpiForWindow(nint hwnd);

    private const string OfficialWebsiteBaseUrl = "https://launcher-portal.example";

    /// <summary>
    /// Readonly, so it can only be assigned in a constructor or initializer and stays the same
    /// window for the object's lifetime.
    /// </summary>
    private readonly AppWindow _appWindow;
    private LauncherConfiguration _configuration;
    private AuthenticationWorkflow _authentication;
    private PridevioApiClient _api;
    private LauncherCatalogCache _catalogCache;
    private LauncherImageCache _imageCache;
    private LauncherCatalog _catalog;
    private string _pendingTwoFactorToken;
    private bool _syncingPassword;
    private bool _passwordToggleHovered;
    private bool _settingCatalogSelection;
    /// <summary>
    /// Cancellation source kept in a field so a later product selection can cancel work started by
    /// an earlier one.
    /// </summary>
    private CancellationTokenSource _productSelectionCancellation;
    private int _productSelectionVersion;
    private bool _homeShown;
    private ScrollViewer _newsOuterScrollViewer;
    private INotificationService _notifications;
    private LauncherWindowSize _launcherWindowSize;
    private int _settingsOverlayVersion;
    private HomeProductItem _selectedProduct;
    private int _installationOverlayVersion;
    private CancellationTokenSource _playLaunchCancellation;

    private LauncherApiClient _platformApi;
    private Catalog _platformCatalog;
    private ServerStatus _platformStatus;
    private string _platformAccessToken;
    private CancellationTokenSource _queueCancellation;
    private CancellationTokenSource _installationCancellation;
    private DownloadControl _downloadControl;
    private InstallPlan _currentInstallPlan;
    private ChannelChoice _currentChannel;
    private bool _automaticInstall;
    private int _platformSessionVersion;
    private bool _settingChannels;
    private Presence _presence;
    private bool _mtaRunning;
    /// <summary>
    /// Nullable, so null can be told apart from a zero TimeSpan and means no time has been
    /// recorded.
    /// </summary>
    private TimeSpan? _mtaClosedAt;
    private TimeSpan? _mtaLaunchedAt;
    private TimeSpan _mtaRunningSince;
    private int _presenceEpoch;
    /// <summary>
    /// Starts at PresenceMode.Normal until code changes it.
    /// </summary>
    private PresenceMode _presenceMode = PresenceMode.Normal;
    private string _elsewhereNotice;
    private int _selectionTicket;
    private bool _selectionDirty;
    private LauncherUpdate _pendingUpdate;
    private bool _updateRequested;
    private bool _updateBusy;
    private string _baseTitle;
    private SessionRenewer _sessionRenewer;
    private string _catalogEtag;
    /// <summary>
    /// Windows Forms tray icon, which is why System.Windows.Forms is imported next to the WinUI
    /// namespaces.
    /// </summary>
    private NotifyIcon _trayIcon;
    private bool _exitRequested;
    private ToolStripMenuItem _trayPlay;
    private Storyboard _backgroundBoard;
    private bool _syncingOtp;
    private SizeInt32 _lastRequestedSize;
    /// <summary>
    /// Starts at 0, a value GetDpiForWindow only returns for an invalid handle, so the first real
    /// DPI reading always differs from it.
    /// </summary>
    private uint _lastDpi;
    private bool _resizing;
}
