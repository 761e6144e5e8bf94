/*
 * Defines the launcher window's shared visual constants and the small view-model types its views
 * bind to. SVG icons, window sizes and tab brushes are created once as static instances and
 * reused. Because of that, ApplyTabState can compare by reference and only reassign a property
 * when a different shared instance is needed. Nested records shape channel picker entries and
 * home-page news cards. The product card raises change notifications whenever its online text
 * changes.
 */
using Pridevio.Launcher.Contracts;
using Pridevio.Launcher.Platform;
using Pridevio.Launcher.Services;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Controls.Primitives;
using Microsoft.UI.Xaml.Media;
using Microsoft.UI.Xaml.Media.Animation;
using Microsoft.UI.Xaml.Media.Imaging;
using System.ComponentModel;
using System.Linq;
using System.Numerics;
using System.Net.Http;
using System.Runtime.InteropServices;
using Windows.Foundation;
using Windows.Media.Core;
using Windows.Graphics;
using Windows.System;
using WinRT.Interop;
using MediaPlayerImplementation = Windows.Media.Playback.MediaPlayer;

namespace Pridevio.Launcher;

public sealed partial class MainWindow : Window
{
    private static readonly SvgImageSource StepDone = new(new Uri("ms-appx:///Assets/Figma/step-done.svg"));
    private static readonly SvgImageSource StepActive = new(new Uri("ms-appx:///Assets/Figma/step-active.svg"));
    private static readonly SvgImageSource StepPending = new(new Uri("ms-appx:///Assets/Figma/step-pending.svg"));
    private static readonly SvgImageSource StatusInfoIcon = new(new Uri("ms-appx:///Assets/Figma/info.svg"));
    private static readonly SvgImageSource StatusPlayingIcon = new(new Uri("ms-appx:///Assets/Figma/status-playing.svg"));
    private static readonly SvgImageSource StatusMaintenanceIcon = new(new Uri("ms-appx:///Assets/Figma/status-maintenance.svg"));
    /// <summary>
    /// Width and height used for each stage of the window: loading, login and the main application
    /// view.
    /// </summary>
    private static readonly SizeInt32 LoadingWindowSize = new(550, 630);
    private static readonly SizeInt32 LoginWindowSize = new(449, 630);
    private static readonly SizeInt32 ApplicationWindowSize = new(1034, 630);
    private static readonly SolidColorBrush TabActive = new(Windows.UI.Color.FromArgb(255, 242, 162, 70));
    private static readonly SolidColorBrush TabInactive = new(Windows.UI.Color.FromArgb(255, 204, 204, 204));
    /// <summary>
    /// ARGB values: the selected tab gets a faint translucent gray (alpha 38), and the clear
    /// background is fully transparent.
    /// </summary>
    private static readonly SolidColorBrush TabSelectedBackground = new(Windows.UI.Color.FromArgb(38, 134, 134, 134));
    private static readonly SolidColorBrush TabClearBackground = new(Windows.UI.Color.FromArgb(0, 0, 0, 0));

    /// <summary>
    /// Unlike the cached icons above, this builds a new SvgImageSource on every call, choosing the
    /// pass or fail asset from ok.
    /// </summary>
    internal static void ShowCheckResult(Image icon, TextBlock text, bool ok, string message)
    {
        icon.Source = new SvgImageSource(new Uri(ok
            ? "ms-appx:///Assets/Install/check_right.svg"
            : "ms-appx:///Assets/Install/check_false.svg"));
        text.Text = message;
    }

    /// <summary>
    /// Yields null when there is no plan, no packages, no RESOURCES package or no release on it;
    /// only the first RESOURCES package is used.
    /// </summary>
    private string? ResourcesReleaseId() => _currentInstallPlan?.Packages?.FirstOrDefault(p => p.Kind == "RESOURCES")?.Release?.Id;

    private void ApplyTabState(Button tab, Image icon, string asset, bool on)
    {
        var tabForeground = on ? TabActive : TabInactive;
        // A reference check is enough because both candidates are the shared static brushes, so
        // the property is only written when the tab actually switches state.
        if (!ReferenceEquals(tab.Foreground, tabForeground))
        {
            tab.Foreground = tabForeground;
        }

        // The icon check below skips reassignment only when TabIcon returns the same instance that
        // is already set.
        var tabIcon = TabIcon(asset, on);
        if (!ReferenceEquals(icon.Source, tabIcon))
        {
            icon.Source = tabIcon;
        }

        var tabBackground = on ? TabSelectedBackground : TabClearBackground;
        if (!ReferenceEquals(tab.Background, tabBackground))
        {
            tab.Background = tabBackground;
        }
    }

    private sealed record InstallCheck(string? ReleaseId, MtaStatus Mta, int? MinBuild);
    private sealed record ChannelChoice(Channel Channel, ChannelStatus? Status)
    {
        private string ServerName => ActionBarState.ChannelName(Channel.Name, Channel.Label);

        /// <summary>
        /// A null Status or null state counts as offline. Otherwise capacity falls back from the
        /// status to the channel, then to 0: Online 12, no status capacity and Channel.Capacity 50
        /// gives "Name - 12/50".
        /// </summary>
        public string Label => Status?.State switch
        {
            "OFFLINE" or null => $"{ServerName} - offline",
            "MAINTENANCE" => $"{ServerName} - manutenção",
            _ => $"{ServerName} - {Status?.Online ?? 0}/{Status?.Capacity ?? Channel.Capacity ?? 0}"
        };
    }

    private sealed class HomeProductItem(LauncherProduct product, BitmapImage? cover, Brush foreground, Brush selectionBrush) : INotifyPropertyChanged
    {
        private static readonly Brush OnlineBrush = new SolidColorBrush(Windows.UI.Color.FromArgb(255, 56, 191, 90));
        private static readonly Brush OfflineBrush = new SolidColorBrush(Windows.UI.Color.FromArgb(255, 120, 120, 120));
        /// <summary>
        /// The default text has no slash, so a new card shows the offline brush and an empty
        /// capacity until a count arrives.
        /// </summary>
        private string _onlineText = "Online indisponível";

        public LauncherProduct Product { get; } = product;
        public BitmapImage? Cover { get; } = cover;
        public Brush Foreground { get; } = foreground;
        public Brush SelectionBrush { get; } = selectionBrush;
        public string Name => Product.Name;
        public string Subtitle => Product.Subtitle;
        public string OnlineText
        {
            get => _onlineText;
            set
            {
                if (_onlineText == value)
                {
                    return;
                }

                _onlineText = value;
                // OnlineCount, OnlineCapacity and StatusBrush are all derived from _onlineText, so
                // bindings to them are notified along with OnlineText.
                foreach (var name in new[] { nameof(OnlineText), nameof(OnlineCount), nameof(OnlineCapacity), nameof(StatusBrush) })
                {
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
                }
            }
        }
        private bool HasCount => _onlineText.Contains('/');
        /// <summary>
        /// Splits at the first slash: "12/50" gives "12" here, and OnlineCapacity gets "/50" with
        /// the slash kept.
        /// </summary>
        public string OnlineCount => HasCount ? _onlineText[.._onlineText.IndexOf('/')] : _onlineText;
        public string OnlineCapacity => HasCount ? _onlineText[_onlineText.IndexOf('/')..] : "";
        /// <summary>
        /// Green only when the text carries a count, meaning it contains a slash; any other text
        /// shows gray.
        /// </summary>
        public Brush StatusBrush => HasCount ? OnlineBrush : OfflineBrush;

        public event PropertyChangedEventHandler? PropertyChanged;
    }

    private sealed record HomeNewsItem(LauncherNews News, BitmapImage? Cover, Brush BorderBrush, Brush FadeBrush)
    {
        public string Title => News.Title;
        public string Summary => News.Summary;
    }
}
