/*
 * Handles three parts of the main window: choosing an install folder, checking whether the install
 * target meets the Multi Theft Auto build and disk space needs, and switching the home screen to a
 * chosen product. The install checks read the shared _currentInstallPlan, _selectedProduct and the
 * window-lifetime token. Product selection replaces a linked cancellation source and raises a
 * version counter, so image and news loads from an earlier selection are dropped once they finish.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Media.Imaging;
using Windows.Storage.Pickers;
using WinRT.Interop;
using Pridevio.Launcher.Contracts;
using Pridevio.Launcher.Features.Notifications;
using Pridevio.Launcher.Infrastructure;
using Pridevio.Launcher.Platform;
using Pridevio.Launcher.Services;

namespace Pridevio.Launcher;

public sealed partial class MainWindow : Window
{
    private async void BrowseButton_Click(object sender, RoutedEventArgs e)
    {
        try
        {
            var picker = new FolderPicker { FileTypeFilter = { "*" } };
            // In a desktop app the picker has to be tied to this window's handle before it is
            // shown.
            InitializeWithWindow.Initialize(picker, WindowNative.GetWindowHandle(this));
            var folder = await picker.PickSingleFolderAsync();

            // A null folder means the user closed the picker, and the current path is left as it
            // was.
            if (folder != null)
            {
                _sounds.Play(SoundCue.Toggle);
                NewInstallPath.Text = folder.Path;
                // Disk space is refreshed before the continue state so that state is judged
                // against the new path.
                UpdateDiskSpace();
                UpdateInstallContinueState();
            }
        }
        catch (Exception)
        {
            ShowNotification(
                NotificationKind.Error,
                "Não foi possível abrir pastas",
                "Tente selecionar a pasta novamente.",
                true);
        }
    }

    private async Task UpdateInstallPlanStatusAsync()
    {
        // In automatic mode the registered MTA root wins, and the typed path is used only when
        // nothing is registered.
        var targetRoot = _automaticInstall
            ? new WindowsMtaRegistration().GetRegisteredRoot() ?? NewInstallPath.Text
            : NewInstallPath.Text;
        // A blank target skips the probe, so existingBuild stays null and is treated as no install
        // found.
        var existingBuild = string.IsNullOrWhiteSpace(targetRoot)
            ? null
            : await new MtaBuildProbe().GetBuildAsync(targetRoot, _lifetimeCancellation.Token);
        var requiredBuild = _currentInstallPlan?.Mta?.MinBuild;
        ShowCheckResult(
            InstallCheckMtaIcon,
            InstallCheckMtaText,
            existingBuild.HasValue,
            existingBuild.HasValue
                ? "Instalação do Multi Theft Auto encontrada"
                : "O Multi Theft Auto será instalado");
        // With no minimum build in the plan, any found build passes. For example, a found build
        // 21000 against a minimum of 22000 fails and reports an update.
        var buildReady = existingBuild.HasValue
            && (!requiredBuild.HasValue || existingBuild.Value >= requiredBuild.Value);
        ShowCheckResult(
            InstallCheckBuildIcon,
            InstallCheckBuildText,
            buildReady,
            existingBuild.HasValue
                ? buildReady ? $"Versão do MTA compatível (build {existingBuild.Value})" : $"O MTA será atualizado (build mínima {requiredBuild})"
                : $"Será instalada a build {(requiredBuild?.ToString() ?? "mais recente")} do MTA");

        try
        {
            // A blank target falls back to the typed path. If that path is empty or invalid, the
            // exception lands in the catch below. For example, D:\Games\MTA gives the root D:\.
            var root = Path.GetPathRoot(Path.GetFullPath(string.IsNullOrWhiteSpace(targetRoot) ? NewInstallPath.Text : targetRoot));
            var drive = new DriveInfo(root!);
            var available = drive.AvailableFreeSpace;
            // The disk requirement only applies when no product is selected or no "resources"
            // record is stored for it. Otherwise it stays null and the check passes.
            var requiredDisk = _selectedProduct is null
                || await InstalledStore()
                    .LoadAsync(_selectedProduct.Product.Id, "resources", _lifetimeCancellation.Token)
                    is null
                    ? _currentInstallPlan?.DiskRequiredBytes
                    : null;
            var enough = !requiredDisk.HasValue || available >= requiredDisk.Value;
            ShowCheckResult(
                InstallCheckDiskIcon,
                InstallCheckDiskText,
                enough,
                enough
                    ? $"Espaço em disco suficiente ({available / 1_073_741_824d:N1} GB livres)"
                    : $"Espaço insuficiente: {available / 1_073_741_824d:N1} GB livres, necessário {requiredDisk / 1_073_741_824d:N1} GB");
        }
        catch (Exception)
        {
            // Any failure in reading the drive or the store marks the disk check as failed.
            ShowCheckResult(InstallCheckDiskIcon, InstallCheckDiskText, false, "Não foi possível consultar o espaço em disco");
        }
    }

    private async Task SelectProductAsync(HomeProductItem item)
    {
        // Selection is ignored until the catalog and image cache exist.
        if (_catalog is null || _imageCache is null)
            return;
        using var perf = new PerfScope("SelectProductAsync");
        // The new source and version are set before the old source is cancelled. Any earlier
        // selection still running then sees both a cancelled token and an outdated version.
        var productSelectionCancellation = _productSelectionCancellation;
        _productSelectionCancellation = CancellationTokenSource.CreateLinkedTokenSource(_lifetimeCancellation.Token);
        var selectionCancellation = _productSelectionCancellation;
        var selectionVersion = ++_productSelectionVersion;
        productSelectionCancellation?.Cancel();
        productSelectionCancellation?.Dispose();
        try
        {
            var product = item.Product;
            _selectedProduct = item;
            var theme = LauncherPlatformThemes.Resolve(product.Platform);
            HomeLogoImage.Source = item.Cover;
            HomeServerTitleText.Text = product.Name;
            HomeServerTitleText.Visibility = item.Cover is null ? Visibility.Visible : Visibility.Collapsed;
            HomePlatformText.Text = theme.DisplayName;
            HomePlatformLogoImage.Source = new BitmapImage(new Uri(theme.FallbackLogoUri));
            HomeOnlineText.Text = item.OnlineText;
            var selectionToken = selectionCancellation.Token;
            if (!_homeShown) ShowHomeSkeleton();
            string? backgroundUrl = product.Background?.Url ?? product.Cover?.Url;
            // The background falls back to the cover and loads at the same time as the news.
            Task<BitmapImage?> imageTask = GetImageOrNullAsync(backgroundUrl, selectionToken, 739, 630);
            var productNews = _catalog?.News ?? [];
            // At most four news items of the product: the featured one and three in the list.
            var localNews = productNews.Where(LocalizedNews).Take(4).ToArray();
            // Cached news for the product is used directly. Otherwise it is loaded with this
            // selection's token.
            var cachedNews = _newsCache.GetValueOrDefault(product.Id);
            var news = cachedNews is not null
                ? Task.FromResult(cachedNews)
                : LoadNewsAsync(product.Id, localNews, theme, selectionToken);
            var image = await imageTask;
            // A newer selection may have started during the await, so the UI is only touched while
            // this one is still current.
            if (!IsCurrentSelection(selectionVersion, selectionToken))
                return;
            if (HomeBackgroundImage.Source != image)
                CrossfadeBackground(image);
            // The last known primary action for the product is restored. Without one, the button
            // shows a disabled loading state, styled as available only for an AVAILABLE status on
            // the MTA platform.
            if (_lastPrimary.TryGetValue(product.Id, out var primary))
                SetPrimary(primary.Kind, primary.Label, primary.Version, !primary.Blocked);
            else
            {
                bool available = string.Equals(product.Status, "AVAILABLE", StringComparison.OrdinalIgnoreCase)
                    && string.Equals(product.Platform, "MTA", StringComparison.OrdinalIgnoreCase);
                InstallButton.Style = (Style)RootGrid.Resources[available
                    ? theme.AvailableInstallStyleKey
                    : theme.UnavailableInstallStyleKey];
                InstallButton.IsEnabled = false;
                InstallButton.Content = "Carregando...";
                HomeActionStatus.Text = available ? "Verificando o servidor" : "Servidor indisponível";
            }
            if (cachedNews is not null)
                ApplyNews(cachedNews);
            else
            {
                // The news area is cleared first so the previous product's news is not left
                // showing while loading.
                FeaturedNewsTitle.Text = localNews.Length == 0 ? "Nenhuma notícia disponível" : "Carregando notícias…";
                FeaturedNewsSummary.Text = localNews.Length == 0
                    ? "Volte mais tarde para conferir as novidades."
                    : string.Empty;
                FeaturedNewsButton.Tag = null;
                FeaturedNewsButton.IsEnabled = false;
                FeaturedNewsImage.Source = null;
                NewsList.ItemsSource = Array.Empty<HomeNewsItem>();
                // Not awaited, so the rest of the screen fills in at once. The version and token
                // of this selection are passed along with the task.
                _ = ApplyNewsAsync(news, selectionVersion, selectionToken);
            }

            var socialButtons = GetSocialButtons(product, theme);
            SocialLinksPanel.Children.Clear();
            foreach (var button in socialButtons.MediaButtons) SocialLinksPanel.Children.Add(button);
            InstallSocialLinksPanel.Children.Clear();
            foreach (var button in socialButtons.DirectoryButtons) InstallSocialLinksPanel.Children.Add(button);

            // Only the first selection hides the skeleton and plays the entrance animation.
            if (!_homeShown)
            {
                _homeShown = true;
                HideHomeSkeleton();
                HomeContent.Visibility = Visibility.Visible;
                AnimateEntrance(HomeContent);
            }
            // Awaited last. A cancellation raised here goes to the empty handler below.
            await UpdatePlatformSelectionAsync(product.Id);
        }
        catch (OperationCanceledException)
        {
        }
        catch (Exception)
        {
            // On other failures the home content is still shown, but only if this is still the
            // current selection, so a stale failure cannot change the screen.
            if (IsCurrentSelection(selectionVersion, selectionCancellation.Token))
            {
                _homeShown = true;
                HideHomeSkeleton();
                HomeContent.Visibility = Visibility.Visible;
            }
        }
    }
}
