/*
 * Drives the signed-in home screen of the window. ShowAuthenticated switches to the authenticated
 * view, fills in the account text and starts avatar and catalogue loading without awaiting them.
 * LoadCatalogAsync renders the on-disk catalogue first and then the fresh one from the API.
 * RenderCatalogAsync builds product cards, splits them into available and unavailable lists and
 * hands one product to SelectProductAsync. News and social buttons are cached per product id,
 * images come through _imageCache, and a selection version plus cancellation tokens let late async
 * results be dropped.
 */
using System.Linq;
using System.Security.Cryptography;
using System.Net;
using Pridevio.Launcher.Contracts;
using Pridevio.Launcher.Features.Notifications;
using Pridevio.Launcher.Infrastructure;
using Microsoft.UI;
using Microsoft.UI.Composition;
using Microsoft.UI.Composition.SystemBackdrops;
using Microsoft.UI.Text;
using Microsoft.UI.Windowing;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Hosting;
using Microsoft.UI.Xaml.Input;
using Microsoft.UI.Xaml.Markup;
using Microsoft.UI.Xaml.Media;
using Microsoft.UI.Xaml.Media.Animation;
using Microsoft.UI.Xaml.Media.Imaging;
using Microsoft.Win32;
using System;
using System.Threading.Tasks;
using Windows.UI;
using Windows.UI.ViewManagement;
using Pridevio.Launcher.Services;
using System.Diagnostics;
using Pridevio.Launcher.Platform;
using System.IO;
using System.Threading;
using DrawingFolderBrowserDialog = System.Windows.Forms.FolderBrowserDialog;
using DrawingDialogResult = System.Windows.Forms.DialogResult;
using MessageBoxDrawing = System.Windows.Forms.MessageBox;
#nullable enable
namespace Pridevio.Launcher;

public sealed partial class MainWindow : Window
{
    private void ShowAuthenticated(AuthenticatedSession session)
    {
        ResizeWindow(GetWindowSize(ApplicationWindowSize), true);
        LoadingView.Visibility = Visibility.Collapsed;
        LoginView.Visibility = Visibility.Collapsed;
        AuthenticatedView.Visibility = Visibility.Visible;
        AnimateEntrance(AuthenticatedView);
        // Resetting _homeShown makes the first background set on this fresh home screen appear
        // without a crossfade, because CrossfadeBackground skips the animation while this flag is
        // false.
        _homeShown = false;
        ShowHomeSkeleton();
        HomeAccountNameText.Text = session.Account.Username;
        HomeAccountHandleText.Text = session.Account.Email;
        SettingsAccountNameText.Text = session.Account.Username;
        SettingsAccountEmailText.Text = session.Account.Email;
        UpdateSettingsSizeButtons();
        // Without an explicit AvatarUrl the address is resolved against ApiBaseUri; with the
        // Uri(base, relative) constructor the relative part replaces the base's last path segment
        // unless the base ends with a slash.
        var avatarUrl = session.Account.AvatarUrl ?? new Uri(_configuration.ApiBaseUri, $"account/profile/avatar/{session.Account.Avatar}").AbsoluteUri;
        // Not awaited; GetImageOrNullAsync turns failures into null, so the avatar falls back to
        // the bundled image rather than failing.
        _ = LoadAccountAvatarAsync(avatarUrl);
        _ = LoadCatalogAsync();
        _sessionRenewer?.Start(session.AccessToken, session.RefreshToken);
        StartPlatformSession(session.AccessToken);
    }

    private async Task LoadCatalogAsync()
    {
        // Locals keep the same cache and API instances across the awaits below.
        var cache = _catalogCache;
        var api = _api;
        if (cache is null || api is null)
        {
            return;
        }

        // The cached catalogue is rendered before the network call so the home screen fills in
        // without waiting for the API.
        var cached = await cache.ReadAsync(_lifetimeCancellation.Token);
        if (cached is not null)
        {
            await RenderCatalogAsync(cached);
        }

        try
        {
            var catalog = await api.GetLauncherCatalogAsync(_lifetimeCancellation.Token);
            // A failed cache write (a locked or full disk) still lets the fresh catalogue render.
            try { await cache.WriteAsync(catalog, _lifetimeCancellation.Token); } catch (Exception exception) when (exception is not OperationCanceledException) { }
            // Rendering the fresh catalogue replaces whatever the cached one put on screen.
            await RenderCatalogAsync(catalog);
        }
        catch (OperationCanceledException)
        {
            // Cancellation of the lifetime token leaves the UI exactly as it is.
            return;
        }
        catch (Exception)
        {
            // When a cached catalogue is already on screen a network failure keeps it; only with
            // nothing rendered does the screen switch to the empty state.
            if (cached is null)
            {
                EmptyCatalogView.Visibility = Visibility.Visible;
                HideHomeSkeleton();
                HomeContent.Visibility = Visibility.Collapsed;
                HomeServerTitleText.Visibility = Visibility.Collapsed;
                LibraryList.ItemsSource = Array.Empty<HomeProductItem>();
                UnavailableLibraryList.ItemsSource = Array.Empty<HomeProductItem>();
                UnavailableLibraryTitle.Visibility = Visibility.Collapsed;
                NewsList.ItemsSource = Array.Empty<HomeNewsItem>();
            }
        }
    }

    private async Task RenderCatalogAsync(LauncherCatalog catalog)
    {
        // Both caches are keyed by product id and hold items built from the previous catalogue, so
        // they are cleared to force a rebuild from the new data.
        _catalog = catalog;
        _newsCache.Clear();
        _socialCache.Clear();
        // Without an image cache the catalogue is stored but nothing is drawn.
        if (_imageCache is null)
        {
            return;
        }

        // Covers load in parallel, and Task.WhenAll keeps the results in the order of
        // catalog.Products. The text brush uses an exact "AVAILABLE" match: opaque for it, alpha
        // 128 for any other status.
        var products = await Task.WhenAll(catalog.Products.Select(async product =>
        {
            var theme = LauncherPlatformThemes.Resolve(product.Platform);
            var logo = await GetImageOrNullAsync(product.Cover?.Url, frameWidth: 50, frameHeight: 62);
            return new HomeProductItem(product, logo,
                new SolidColorBrush(product.Status == "AVAILABLE" ? Color.FromArgb(255, 242, 242, 242) : Color.FromArgb(128, 242, 242, 242)),
                theme.LibrarySelectionBrush);
        }));
        var available = products.Where(item => string.Equals(item.Product.Status, "AVAILABLE", StringComparison.OrdinalIgnoreCase)).ToArray();
        var unavailable = products.Where(item => !string.Equals(item.Product.Status, "AVAILABLE", StringComparison.OrdinalIgnoreCase)).ToArray();
        LibraryList.ItemsSource = available;
        UnavailableLibraryList.ItemsSource = unavailable;
        // A non-empty unavailable list is dimmed to 0.3 opacity.
        UnavailableLibraryList.Opacity = unavailable.Length == 0 ? 1 : 0.3;
        UnavailableLibraryTitle.Visibility = unavailable.Length == 0 ? Visibility.Collapsed : Visibility.Visible;

        if (products.Length == 0)
        {
            EmptyCatalogView.Visibility = Visibility.Visible;
            HideHomeSkeleton();
            HomeContent.Visibility = Visibility.Collapsed;
            HomeServerTitleText.Visibility = Visibility.Collapsed;
            NewsList.ItemsSource = Array.Empty<HomeNewsItem>();
            UnavailableLibraryList.ItemsSource = Array.Empty<HomeProductItem>();
            UnavailableLibraryTitle.Visibility = Visibility.Collapsed;
            return;
        }

        EmptyCatalogView.Visibility = Visibility.Collapsed;
        // Fallback order is the last product if it is still available, then the featured product
        // if available, then the first available one, then the featured product even if
        // unavailable, then the first product. For example, if the saved product is now
        // unavailable and the featured one is available, the featured one is chosen. products[0]
        // cannot fail because the empty case returned above.
        var selected = available.FirstOrDefault(item => item.Product.Id == _localSettings.LastProductId)
            ?? available.FirstOrDefault(item => item.Product.Id == catalog.FeaturedProductId)
            ?? available.FirstOrDefault()
            ?? products.FirstOrDefault(item => item.Product.Id == catalog.FeaturedProductId)
            ?? products[0];

        // Unavailable products are not in LibraryList, so only an available choice is set there.
        // The flag makes LibraryList_SelectionChanged ignore this programmatic change, so it does
        // not cancel the queue, play a sound, rewrite settings or select the product a second
        // time.
        if (available.Contains(selected))
        {
            _settingCatalogSelection = true;
            LibraryList.SelectedItem = selected;
            _settingCatalogSelection = false;
        }
        await SelectProductAsync(selected);
    }

    private void CrossfadeBackground(ImageSource? next)
    {
        // Stopping and dropping the running board makes its Completed handler see it is stale and
        // leave the back image alone.
        _backgroundBoard?.Stop();
        _backgroundBoard = null;
        var previous = HomeBackgroundImage.Source;
        HomeBackgroundImage.Source = next;
        // There is no crossfade before the home screen is shown or when either image is missing,
        // and the back layer is cleared so no old image lingers.
        if (!_homeShown || previous is null || next is null)
        {
            HomeBackgroundImageBack.Visibility = Visibility.Collapsed;
            HomeBackgroundImageBack.Source = null;
            return;
        }
        // The old image stays visible in the back element while the front fades in from 0 to 0.92
        // over 220 ms. FillBehavior.Stop returns Opacity to its local value when the animation
        // ends.
        HomeBackgroundImageBack.Source = previous;
        HomeBackgroundImageBack.Visibility = Visibility.Visible;
        var fade = new CubicEase { EasingMode = EasingMode.EaseOut };
        var animation = new DoubleAnimation
        {
            From = 0,
            To = 0.92,
            Duration = TimeSpan.FromMilliseconds(220),
            FillBehavior = FillBehavior.Stop,
            EasingFunction = fade
        };
        Storyboard.SetTarget(animation, HomeBackgroundImage);
        Storyboard.SetTargetProperty(animation, nameof(UIElement.Opacity));
        var board = new Storyboard();
        board.Children.Add(animation);
        board.Completed += (_, _) =>
        {
            // A newer crossfade has replaced this board and already set its own back image, so
            // this late completion must not hide it.
            if (!ReferenceEquals(_backgroundBoard, board))
            {
                return;
            }
            HomeBackgroundImageBack.Visibility = Visibility.Collapsed;
            HomeBackgroundImageBack.Source = null;
        };
        _backgroundBoard = board;
        board.Begin();
    }

    private async Task<HomeNewsItem[]> LoadNewsAsync(string productId, LauncherNews[] relevantNews, LauncherPlatformTheme theme, CancellationToken cancellationToken)
    {
        // All news covers load in parallel at a 386 by 345 frame, keeping the order of
        // relevantNews.
        var items = await Task.WhenAll(relevantNews.Select(async news =>
            new HomeNewsItem(news, await GetImageOrNullAsync(news.Cover?.Url, cancellationToken,
                    frameWidth: 386, frameHeight: 345), theme.NewsBorderBrush,
                theme.NewsFadeBrush)));
        // A cancelled load may hold null covers, because GetImageOrNullAsync turns cancellation
        // into null, so it is returned but not cached.
        if (!cancellationToken.IsCancellationRequested)
        {
            _newsCache[productId] = items;
        }
        return items;
    }

    private (Button[] MediaButtons, Button[] DirectoryButtons) GetSocialButtons(LauncherProduct product, LauncherPlatformTheme theme)
    {
        // The same Button instances are returned for a product until RenderCatalogAsync clears the
        // cache.
        if (_socialCache.TryGetValue(product.Id, out var cached))
        {
            return cached;
        }
        // DISCORD, TELEGRAM and OTHER go to the second group and every other platform goes to the
        // first. The comparisons are case-sensitive.
        var buttons = (
            product.Socials.Where(l => l.Platform != "DISCORD" && l.Platform != "TELEGRAM" && l.Platform != "OTHER").Select(Button).ToArray(),
            product.Socials.Where(l => l.Platform == "DISCORD" || l.Platform == "TELEGRAM" || l.Platform == "OTHER").Select(Button).ToArray());
        return _socialCache[product.Id] = buttons;

        Button Button(PridevioSocial link)
        {
            // TELEGRAM, OTHER, WEBSITE and any unknown platform all use the website icon.
            var geometry = link.Platform switch
            {
                "INSTAGRAM" => "icon-instagram",
                "DISCORD" => "icon-discord",
                "YOUTUBE" => "icon-youtube",
                "TIKTOK" => "icon-tiktok",
                _ => "icon-website",
            };
            var button = new Button
            {
                Width = 20,
                Height = 20,
                Padding = new Thickness(0),
                Background = new SolidColorBrush(Microsoft.UI.Colors.Transparent),
                BorderBrush = new SolidColorBrush(Microsoft.UI.Colors.Transparent),
                Tag = link.Url,
                Content = new Image
                {
                    Width = 17,
                    Height = 17,
                    Source = new BitmapImage(new Uri($"ms-appx:///Assets/Home/{geometry}.png"))
                }
            };
            // The URL stored in Tag is read back by SocialLink_Click.
            button.Click += SocialLink_Click;
            ToolTipService.SetToolTip(button, SocialLabel(link.Platform));
            return button;
        }
    }

    private void ApplyNews(HomeNewsItem[] news)
    {
        // The first item becomes the featured card and the rest fill the list. An empty array
        // disables the featured button and shows the placeholder text.
        var featured = news.FirstOrDefault();
        FeaturedNewsButton.Tag = featured;
        FeaturedNewsButton.IsEnabled = featured is not null;
        FeaturedNewsImage.Source = featured?.Cover;
        FeaturedNewsTitle.Text = featured?.Title ?? "Nenhuma notícia disponível";
        FeaturedNewsSummary.Text = featured?.Summary ?? "Volte mais tarde para conferir as novidades.";
        NewsList.ItemsSource = news.Skip(1).ToArray();
    }

    private async Task ApplyNewsAsync(Task<HomeNewsItem[]> newsTask, int selectionVersion, CancellationToken cancellationToken)
    {
        // Any failure while loading news is swallowed, so the news already on screen stays.
        try
        {
            var news = await newsTask;
            // The result is dropped if another product was selected, or the token was cancelled,
            // after this load started.
            if (!IsCurrentSelection(selectionVersion, cancellationToken))
            {
                return;
            }
            ApplyNews(news);
        }
        catch (Exception)
        {
        }
    }

    private async Task LoadAccountAvatarAsync(string avatarUrl)
    {
        // A null result falls back to the bundled avatar, and the same instance is shown on both
        // the home and settings screens.
        var avatar = await GetImageOrNullAsync(avatarUrl, frameWidth: 52, frameHeight: 52)
            ?? new BitmapImage(new Uri("ms-appx:///Assets/Home/avatar-fallback.png"));
        HomeAvatarImage.Source = avatar;
        SettingsAvatarImage.Source = avatar;
    }

    private void NewsList_PointerWheelChanged(object sender, PointerRoutedEventArgs eventArgs)
    {
        // The scroll viewer is looked up once and then reused.
        _newsOuterScrollViewer ??= FindNewsOuterScrollViewer();
        if (_newsOuterScrollViewer is null)
        {
            return;
        }
        // Subtracting the wheel delta turns wheel-up into a move left. For example, a delta of 120
        // at offset 300 gives 180. Marking the event handled keeps it from going further.
        var delta = eventArgs.GetCurrentPoint(NewsList).Properties.MouseWheelDelta;
        _newsOuterScrollViewer.ChangeView(_newsOuterScrollViewer.HorizontalOffset - delta, null, null, disableAnimation: true);
        eventArgs.Handled = true;
    }

    private ScrollViewer? FindNewsOuterScrollViewer()
    {
        ScrollViewer? outer = null;
        // The walk goes all the way to the root and keeps the last match, so it returns the
        // outermost ScrollViewer ancestor rather than the nearest one.
        for (DependencyObject? current = NewsList; current is not null; current = VisualTreeHelper.GetParent(current))
        {
            if (current is ScrollViewer scrollViewer)
            {
                outer = scrollViewer;
            }
        }
        return outer;
    }

    private void ShowHomeSkeleton()
    {
        HomeContent.Visibility = Visibility.Collapsed;
        HomeSkeletonView.Visibility = Visibility.Visible;
        var visual = ElementCompositionPreview.GetElementVisual(HomeSkeletonView);
        // The composition visual pulses its opacity 0.34, 0.72, 0.34 every 1050 ms until
        // HideHomeSkeleton stops it.
        var animation = visual.Compositor.CreateScalarKeyFrameAnimation();
        animation.InsertKeyFrame(0f, .34f);
        animation.InsertKeyFrame(.5f, .72f);
        animation.InsertKeyFrame(1f, .34f);
        animation.Duration = TimeSpan.FromMilliseconds(1050);
        animation.IterationBehavior = AnimationIterationBehavior.Forever;
        visual.StartAnimation("Opacity", animation);
    }

    private void HideHomeSkeleton()
    {
        // Stopping the composition animation and resetting the XAML Opacity to 1 leaves the
        // skeleton ready to pulse again when it is next shown.
        ElementCompositionPreview.GetElementVisual(HomeSkeletonView).StopAnimation("Opacity");
        HomeSkeletonView.Opacity = 1;
        HomeSkeletonView.Visibility = Visibility.Collapsed;
    }

    /// <summary>
    /// A result counts only if its token is not cancelled and no newer selection has bumped
    /// _productSelectionVersion.
    /// </summary>
    private bool IsCurrentSelection(int selectionVersion, CancellationToken cancellationToken)
        => !cancellationToken.IsCancellationRequested && selectionVersion == _productSelectionVersion;

    /// <summary>
    /// This is the ratio of the real client width to the design width, clamped to 1 to 3. A window
    /// 1.5 times the design width gives 1.5, and a narrower one gives 1.
    /// </summary>
    private double PixelsPerDesignUnit()
        => Math.Clamp((double)_appWindow.ClientSize.Width / ApplicationWindowSize.Width, 1, 3);

    /// <summary>
    /// The frame size and pixel scale are passed to the cache for decoding. Without a token the
    /// window lifetime token is used, and any failure, cancellation included, becomes null.
    /// </summary>
    private async Task<BitmapImage?> GetImageOrNullAsync(string? imageUrl, CancellationToken? cancellationToken = null, int frameWidth = 0, int frameHeight = 0)
    {
        if (_imageCache is null)
        {
            return null;
        }
        try
        {
            return await _imageCache.GetAsync(imageUrl, cancellationToken ?? _lifetimeCancellation.Token, frameWidth, frameHeight, PixelsPerDesignUnit());
        }
        catch
        {
            return null;
        }
    }

    private async void LibraryList_SelectionChanged(object sender, SelectionChangedEventArgs eventArgs)
    {
        if (_settingCatalogSelection)
        {
            return;
        }
        if (LibraryList.SelectedItem is HomeProductItem selectedItem)
        {
            // Switching products cancels any queued work and drops the previous product's install
            // plan.
            _queueCancellation?.Cancel();
            _currentInstallPlan = null;
            // Other cards are deselected by hand. ContainerFromItem yields no ListViewItem for
            // items without a realized container, and those are skipped.
            foreach (var card in LibraryList.Items.OfType<HomeProductItem>())
            {
                if (!ReferenceEquals(card, selectedItem) && LibraryList.ContainerFromItem(card) is ListViewItem listItem)
                {
                    listItem.IsSelected = false;
                }
            }
            _sounds.Play(SoundCue.Toggle);
            // The settings are written only when the product actually changes, and the
            // ContinueWith absorbs a failed write so the discarded task never faults unobserved.
            if (_localSettings.LastProductId != selectedItem.Product.Id)
            {
                _localSettings = _localSettings with { LastProductId = selectedItem.Product.Id };
                _ = _settingsStore.WriteAsync(_localSettings, _lifetimeCancellation.Token)
                    .ContinueWith(_ => { }, TaskScheduler.Default);
            }
            try
            {
                // Being async void, this handler catches failures here and reports them as a
                // notification.
                await SelectProductAsync(selectedItem);
            }
            catch
            {
                ShowNotification(NotificationKind.Error, "Servidor indisponível", "Não foi possível selecionar este servidor.", true);
            }
        }
    }

    private void FeaturedNews_Click(object sender, RoutedEventArgs eventArgs)
    {
        if (FeaturedNewsButton.Tag is not HomeNewsItem item)
        {
            return;
        }

        _sounds.Play(SoundCue.Toggle);
        OpenTrustedExternalUrl(item.News.TargetUrl);
    }

    private void NewsList_SelectionChanged(object sender, SelectionChangedEventArgs eventArgs)
    {
        if (NewsList.SelectedItem is not HomeNewsItem item)
        {
            return;
        }
        // Clearing the selection lets the same item be clicked again. The resulting
        // SelectionChanged finds no item and returns early.
        NewsList.SelectedItem = null;
        _sounds.Play(SoundCue.Toggle);
        OpenTrustedExternalUrl(item.News.TargetUrl);
    }

    private void SocialLink_Click(object sender, RoutedEventArgs eventArgs)
    {
        if (sender is FrameworkElement { Tag: string target })
        {
            _sounds.Play(SoundCue.Toggle);
            OpenTrustedExternalUrl(target);
        }
    }

    private async void InstallButton_Click(object sender, RoutedEventArgs eventArgs)
    {
        _sounds.Play(SoundCue.Toggle);
        await HandlePrimaryActionAsync();
    }

    private static bool TryGetMtaEndpoint(LauncherProduct product, out string host, out int port)
    {
        // The host is trimmed, and a missing port becomes 0, which fails the range check.
        host = product.ConnectionHost?.Trim() ?? string.Empty;
        port = product.ConnectionPort ?? 0;
        // The endpoint is valid only for the MTA platform, with a port from 1 to 65535 and a DNS
        // or IPv4 host, so IPv6 literals and empty hosts are rejected.
        var valid = string.Equals(product.Platform, "MTA", StringComparison.OrdinalIgnoreCase)
            && port is >= 1 and <= 65535
            && Uri.CheckHostName(host) is UriHostNameType.Dns or UriHostNameType.IPv4;
        return valid;
    }

    private static string GetJoinDestination(LauncherProduct product)
    {
        var subtitle = product.Subtitle?.Trim();
        if (!string.IsNullOrWhiteSpace(subtitle))
        {
            // The "Cidade de " prefix is removed case-insensitively, so "Cidade de Aurora" becomes
            // "Aurora". A blank subtitle falls back to the product name.
            return subtitle.StartsWith("Cidade de ", StringComparison.OrdinalIgnoreCase)
                ? subtitle["Cidade de ".Length..]
                : subtitle;
        }
        return product.Name;
    }

    private void ShowPlayOverlay(string status, double progress)
    {
        PlayOverlayStatusText.Text = status;
        SetPlayOverlayProgress(progress);
        PlayOverlay.Visibility = Visibility.Visible;
        PlayOverlay.Opacity = 1;
        AnimateOverlayIn(PlayOverlay, 160);
    }

    /// <summary>
    /// Progress is clamped to 0 to 1 and scaled to a 280-pixel bar, so 0.5 gives 140.
    /// </summary>
    private void SetPlayOverlayProgress(double progress)
        => PlayOverlayProgressFill.Width = Math.Clamp(progress, 0, 1) * 280;

    private void HidePlayOverlay()
    {
        PlayOverlay.Visibility = Visibility.Collapsed;
        PlayOverlay.Opacity = 0;
        PlayOverlayProgressFill.Width = 0;
    }

    private void PlayOverlayCancelButton_Click(object sender, RoutedEventArgs eventArgs)
    {
        _sounds.Play(SoundCue.Toggle);
        // This only signals the launch token; the launch code decides how to stop.
        _playLaunchCancellation?.Cancel();
    }

    private void OpenTrustedExternalUrl(string? value)
    {
        // Only absolute https addresses pass. Null, relative and http values show an error
        // instead.
        if (!Uri.TryCreate(value, UriKind.Absolute, out var uri) || uri.Scheme != Uri.UriSchemeHttps)
        {
            ShowNotification(NotificationKind.Error, "Link indisponível", "Este link não possui um endereço seguro configurado.", true);
            return;
        }
        try
        {
            // UseShellExecute hands the URL to the shell, which opens it in the default browser.
            System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(uri.AbsoluteUri)
            {
                UseShellExecute = true
            });
        }
        catch
        {
            ShowNotification(NotificationKind.Error, "Navegador indisponível", "Não foi possível abrir o navegador padrão.", true);
        }
    }

    /// <summary>
    /// Gives the tooltip text for a social button, with a generic label for unknown platforms.
    /// </summary>
    private static string SocialLabel(string platform) => platform switch
    {
        "WEBSITE" => "Site oficial",
        "INSTAGRAM" => "Instagram",
        "DISCORD" => "Discord",
        "YOUTUBE" => "YouTube",
        "TIKTOK" => "TikTok",
        _ => "Rede social",
    };
}
