/*
 * Drives the login form's visual state, the multi-stage install modal, the disk-space readout and
 * the settings overlay for the main window. The install flow moves through the "choice", "path",
 * "optional" and "progress" stages in ShowNewInstallStage. The _automaticInstall flag and
 * _currentInstallPlan decide what a valid path is and how much disk space is required. Each
 * overlay has a version counter: opening, closing or hiding bumps it, so a delayed close that
 * finishes late sees a newer version and leaves the overlay alone. Most handlers play the Toggle
 * sound cue before acting.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using Microsoft.UI;
using Microsoft.UI.Composition;
using Microsoft.UI.Dispatching;
using Microsoft.UI.Windowing;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Controls.Primitives;
using Microsoft.UI.Xaml.Hosting;
using Microsoft.UI.Xaml.Input;
using Microsoft.UI.Xaml.Markup;
using Microsoft.UI.Xaml.Media;
using Microsoft.UI.Xaml.Media.Imaging;
using Microsoft.UI.Xaml.Shapes;
using Pridevio.Launcher.Contracts;
using Pridevio.Launcher.Features.Notifications;
using Pridevio.Launcher.Platform;
using Pridevio.Launcher.Services;
using Windows.Foundation;
using Windows.Storage.Pickers;
using WinRT.Interop;

namespace Pridevio.Launcher;

public sealed partial class MainWindow
{
    /// <summary>
    /// Maps the three known platform keys, matched case-sensitively, to bundled SVG assets. Any
    /// other value gets a vector path drawn in light gray with Stretch.None, so it keeps its own
    /// coordinates rather than scaling to the slot.
    /// </summary>
    private static UIElement CreateSocialIcon(string platform)
    {
        var assetName = platform switch { "WEBSITE" => "social-web.svg", "INSTAGRAM" => "social-instagram.svg", "DISCORD" => "social-discord.svg", _ => null };
        return assetName is null
            ? new Microsoft.UI.Xaml.Shapes.Path
            {
                Data = (Geometry)XamlBindingHelper.ConvertValue(typeof(Geometry), "M6,8 A2.5,2.5 0 0 1 8.5,5.5 H10 M10,10.5 H8.5 A2.5,2.5 0 0 1 6,8 M5,8 H11"),
                Stroke = new SolidColorBrush(Windows.UI.Color.FromArgb(255, 204, 204, 204)),
                StrokeThickness = 1.3,
                Stretch = Stretch.None
            }
            : new Microsoft.UI.Xaml.Controls.Image { Width = 13.5, Height = 13.5, Source = new SvgImageSource(new Uri("ms-appx:///Assets/Figma/" + assetName)) };
    }

    /// <summary>
    /// Disables both the login and two-factor buttons while a request is in flight, so neither can
    /// be submitted twice, and swaps the login button's label.
    /// </summary>
    private void SetLoginBusy(bool busy)
    {
        LoginButton.IsEnabled = !busy;
        TwoFactorButton.IsEnabled = !busy;
        LoginButton.Content = busy ? "Conectando..." : "Conectar";
    }

    /// <summary>
    /// Both boxes are cleared because the visible text box holds the same secret when the password
    /// is revealed; clearing only one would leave it on screen.
    /// </summary>
    private void ClearPassword()
    {
        PasswordBox.Password = string.Empty;
        VisiblePasswordTextBox.Text = string.Empty;
    }

    /// <summary>
    /// Clearing the error only resets the tint on the three inputs; it does not touch any message
    /// elsewhere.
    /// </summary>
    private void ClearError() => SetLoginInputsError(false);

    /// <summary>
    /// Any edit to a login field drops the error tint at once, so the red state lasts only until
    /// the user starts correcting the input.
    /// </summary>
    private void LoginInputChanged(object sender, TextChangedEventArgs eventArgs) => SetLoginInputsError(false);

    /// <summary>
    /// Modifier and navigation keys (Tab, Shift, Control, Alt, arrows) return early, so only keys
    /// that likely change the text play the typing sound.
    /// </summary>
    private void Input_KeyDown(object sender, KeyRoutedEventArgs eventArgs)
    {
        if (eventArgs.Key is Windows.System.VirtualKey.Tab or Windows.System.VirtualKey.Shift or Windows.System.VirtualKey.Control
            or Windows.System.VirtualKey.Menu or Windows.System.VirtualKey.Left or Windows.System.VirtualKey.Right
            or Windows.System.VirtualKey.Up or Windows.System.VirtualKey.Down)
            return;
        _sounds.Play(SoundCue.Typing);
    }

    private void RememberSessionCheckBox_Click(object sender, RoutedEventArgs eventArgs)
    {
        _sounds.Play(SoundCue.Toggle);
    }

    /// <summary>
    /// The user box's two brushes are built once and the same brush objects are then assigned to
    /// both password boxes. This keeps all three inputs in the same state whether the password is
    /// hidden or revealed.
    /// </summary>
    private void SetLoginInputsError(bool hasError)
    {
        UserTextBox.Background = new SolidColorBrush(Windows.UI.Color.FromArgb(hasError ? (byte)(0x26) : (byte)(0x26), hasError ? (byte)(0xff) : (byte)(0x86), hasError ? (byte)(0x3b) : (byte)(0x86), hasError ? (byte)(0x30) : (byte)(0x86)));
        UserTextBox.BorderBrush = new SolidColorBrush(Windows.UI.Color.FromArgb(255, hasError ? (byte)(0xff) : (byte)(0x48), hasError ? (byte)(0x3b) : (byte)(0x48), hasError ? (byte)(0x30) : (byte)(0x48)));
        PasswordBox.Background = UserTextBox.Background;
        PasswordBox.BorderBrush = UserTextBox.BorderBrush;
        VisiblePasswordTextBox.Background = UserTextBox.Background;
        VisiblePasswordTextBox.BorderBrush = UserTextBox.BorderBrush;
    }

    private void ShowPasswordButton_PointerEntered(object sender, PointerRoutedEventArgs eventArgs)
    {
        // Hover state is kept in a field because the icon choice depends on both hover and reveal
        // state, and UpdatePasswordVisibilityIcon recomputes from both each time.
        _passwordToggleHovered = true;
        UpdatePasswordVisibilityIcon();
    }

    private void ShowPasswordButton_PointerExited(object sender, PointerRoutedEventArgs eventArgs)
    {
        _passwordToggleHovered = false;
        UpdatePasswordVisibilityIcon();
    }

    /// <summary>
    /// Exactly one of the three icons is visible. The revealed icon wins whenever the plain-text
    /// box is shown, and hover only picks between the two hidden-state icons. Reveal state is read
    /// from the text box's Visibility rather than from a separate flag.
    /// </summary>
    private void UpdatePasswordVisibilityIcon()
    {
        var passwordRevealed = VisiblePasswordTextBox.Visibility == Visibility.Visible;
        PasswordHiddenIcon.Visibility = !passwordRevealed && !_passwordToggleHovered ? Visibility.Visible : Visibility.Collapsed;
        PasswordHiddenHoverIcon.Visibility = !passwordRevealed && _passwordToggleHovered ? Visibility.Visible : Visibility.Collapsed;
        PasswordRevealedIcon.Visibility = passwordRevealed ? Visibility.Visible : Visibility.Collapsed;
    }

    /// <summary>
    /// Shared entrance motion for install-stage views, with a fixed 320 ms duration.
    /// </summary>
    private static void AnimateEntrance(UIElement element)
    {
        Motion.Enter(element, 320, 14f, 0);
    }

    /// <summary>
    /// Resets the modal for a new product before showing it. It closes settings first so the two
    /// overlays never stack, clears any previous plan, and bumps the version so a close fade still
    /// in progress will not hide the modal being opened.
    /// </summary>
    private void OpenInstallationModal(HomeProductItem item)
    {
        HideSettingsImmediately();
        _currentInstallPlan = null;
        _installationOverlayVersion++;

        var product = item.Product;
        var platform = LauncherPlatformThemes.Resolve(product.Platform);
        InstallCompactTitleText.Text = "Instalar " + product.Name;
        InstallSetupTitleText.Text = "Instalar " + product.Name;
        InstallCompactHeadlineText.Text = platform.DisplayName + " não encontrado";
        InstallSetupHeadlineText.Text = "Selecione onde está instalado o " + platform.DisplayName;
        InstallCompactDescriptionText.Text = "Indique a pasta onde o " + platform.DisplayName + " está instalado, ou deixe o launcher baixar por você.";
        InstallSetupDescriptionText.Text = "Indique a pasta onde o " + platform.DisplayName + " está instalado, ou deixe o launcher baixar por você.";
        InstallFolderPickerText.Text = "Selecionar pasta do " + platform.DisplayName;
        InstallCompactCoverImage.Source = item.Cover;
        InstallSetupCoverImage.Source = item.Cover;
        ShowNewInstallStage("choice");
        InstallCompactModal.Visibility = Visibility.Visible;
        InstallSetupModal.Visibility = Visibility.Collapsed;
        InstallProgressModal.Visibility = Visibility.Collapsed;
        InstallCompactForm.Visibility = Visibility.Visible;
        InstallCompactProgressContent.Visibility = Visibility.Collapsed;
        // The deferred controls start dimmed and unclickable, and the preview button is disabled.
        // ShowInstallSetup undoes all three once a folder or the automatic option is chosen.
        InstallDeferredControls.Opacity = 0.44;
        InstallDeferredControls.IsHitTestVisible = false;
        InstallPreviewButton.IsEnabled = false;
        InstallationOverlay.Visibility = Visibility.Visible;
        InstallationOverlay.Opacity = 1;
        AnimateOverlayIn(InstallationOverlay, 180);
    }

    /// <summary>
    /// Shows only the view matching the stage string, and the back button only on "choice". An
    /// unrecognized string collapses all four views but still animates the progress view through
    /// the switch's default arm.
    /// </summary>
    private void ShowNewInstallStage(string stage)
    {
        InstallChoiceView.Visibility = stage == "choice" ? Visibility.Visible : Visibility.Collapsed;
        InstallPathView.Visibility = stage == "path" ? Visibility.Visible : Visibility.Collapsed;
        InstallOptionalView.Visibility = stage == "optional" ? Visibility.Visible : Visibility.Collapsed;
        NewInstallProgressView.Visibility = stage == "progress" ? Visibility.Visible : Visibility.Collapsed;
        InstallChoiceBackButton.Visibility = stage == "choice" ? Visibility.Visible : Visibility.Collapsed;
        AnimateEntrance(stage switch { "choice" => InstallChoiceView, "path" => InstallPathView, "optional" => InstallOptionalView, _ => NewInstallProgressView });
    }

    private void ChooseAutomaticInstall_Click(object sender, RoutedEventArgs e)
    {
        _sounds.Play(SoundCue.Toggle);
        // The flag set here changes what counts as a valid path in UpdateInstallContinueState and
        // InstallContinue_Click, and whether the build check runs.
        _automaticInstall = true;
        NewInstallTitle.Text = "Onde instalar o MTA:SA?";
        NewInstallDescription.Text = "Sugerimos a pasta padrão. Você pode escolher outra.";
        // Prefers the root already registered for MTA on this machine and falls back to the
        // default Program Files (x86) folder.
        NewInstallPath.Text = new WindowsMtaRegistration().GetRegisteredRoot() ?? System.IO.Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86), "MTA San Andreas 1.7");
        InstallStartupOption.IsChecked = WindowsPreferences.StartsWithWindows();
        PreloadInstallPlanAsync();
        NewDiskPanel.Visibility = Visibility.Visible;
        InstallContinueButton.Content = "Instalar";
        InstallOptionsPanel.Visibility = Visibility.Visible;
        // Runs after the path is filled in so the disk panel describes the suggested drive
        // straight away. If no plan has been set yet, the required size is null and the panel
        // shows generic text.
        UpdateDiskSpace();
        UpdateInstallContinueState();
        ShowNewInstallStage("path");
    }

    private void ChooseExistingInstall_Click(object sender, RoutedEventArgs e)
    {
        _sounds.Play(SoundCue.Toggle);
        _automaticInstall = false;
        NewInstallTitle.Text = "Onde o MTA:SA está instalado?";
        NewInstallDescription.Text = "Escolha a pasta onde o MTA:SA já está instalado. É necessária a versão 1.7 (26909) ou superior.";
        // Uses the folder of a detected client executable. If none is found the path is empty,
        // which keeps Continue disabled until a folder is picked.
        NewInstallPath.Text = _mtaClient.TryFindClient(out var mta) ? System.IO.Path.GetDirectoryName(mta) ?? "" : "";
        NewDiskPanel.Visibility = Visibility.Collapsed;
        InstallOptionsPanel.Visibility = Visibility.Collapsed;
        InstallContinueButton.Content = "Continuar";
        InstallStartupOption.IsChecked = WindowsPreferences.StartsWithWindows();
        PreloadInstallPlanAsync();
        UpdateInstallContinueState();
        ShowNewInstallStage("path");
    }

    private async void NewInstallPickFolder_Click(object sender, RoutedEventArgs e)
    {
        var picker = new FolderPicker();
        picker.FileTypeFilter.Add("*");
        // Desktop WinUI pickers must be tied to the window handle before showing, or the call
        // fails.
        InitializeWithWindow.Initialize(
            picker,
            WindowNative.GetWindowHandle(this));
        var folder = await picker.PickSingleFolderAsync();
        // A cancelled picker returns null and leaves the current path and state unchanged.
        if (folder is null) return;
        NewInstallPath.Text = folder.Path;
        UpdateDiskSpace();
        UpdateInstallContinueState();
    }

    /// <summary>
    /// Recomputes the disk panel from the drive that holds the chosen path. The required size comes
    /// from the install plan; when it is null the drive counts as sufficient and the need bar has
    /// zero width.
    /// </summary>
    private void UpdateDiskSpace()
    {
        try
        {
            var root = System.IO.Path.GetPathRoot(NewInstallPath.Text);
            // A relative or empty path has no root, so the panel keeps its previous contents.
            if (string.IsNullOrEmpty(root)) return;
            var drive = new DriveInfo(root);
            var required = _currentInstallPlan?.DiskRequiredBytes;
            var sufficient = required is null || drive.AvailableFreeSpace >= required.Value;
            NewDiskPanel.Background = new SolidColorBrush(sufficient
                ? Windows.UI.Color.FromArgb(38, 56, 191, 90)
                : Windows.UI.Color.FromArgb(51, 199, 52, 52));
            NewDiskText.Text = "Unidade " + drive.Name.TrimEnd('\\');
            // Sizes divide by 2^30 bytes and round to whole numbers; for example, 107,374,182,400
            // free bytes shows as 100 GB.
            NewDiskFreeText.Text = $"{drive.AvailableFreeSpace / 1_073_741_824d:N0} GB livres de {drive.TotalSize / 1_073_741_824d:N0} GB";
            var total = Math.Max(1d, drive.TotalSize);
            // Bars are scaled to a 605-pixel track. For example, a 500 GB drive with 100 GB free
            // gives 0.8 × 605 = 484 px used; a 10 GB requirement gives 0.02 × 605 = 12.1 px, and
            // that bar starts at 480 px so it slightly overlaps the end of the used bar.
            var usedWidth = Math.Clamp((total - drive.AvailableFreeSpace) / total, 0, 1) * 605;
            var needed = required is null ? 0 : Math.Clamp(required.Value / total, 0, 1) * 605;
            NewDiskUsedBar.Width = usedWidth;
            NewDiskNeedBar.Width = needed;
            NewDiskNeedBar.Margin = new Thickness(Math.Max(0, usedWidth - 4), 0, 0, 0);
            NewDiskNeedRun.Text = required is null ? "o espaço da instalação" : $"{required.Value / 1_073_741_824d:N1} GB";
            NewDiskNeedTail.Text = required is null ? "" : sufficient ? " para a instalação" : " para a instalação — libere espaço ou escolha outra unidade";
        }
        catch (Exception)
        {
            NewDiskText.Text = "Não foi possível consultar o espaço disponível.";
            NewDiskFreeText.Text = "";
        }
    }

    private void UpdateInstallContinueState()
    {
        var path = NewInstallPath.Text;
        // Automatic install needs only a non-blank path. An existing install also needs the folder
        // to exist now.
        InstallContinueButton.IsEnabled = !string.IsNullOrWhiteSpace(path) && (_automaticInstall || Directory.Exists(path));
    }

    private async void InstallOptionalSkip_Click(object sender, RoutedEventArgs e)
    {
        _sounds.Play(SoundCue.Toggle);
        // Skipping unchecks every optional package box first, so the install runs without optional
        // packages.
        foreach (var check in OptionalPackageBoxes()) check.IsChecked = false;
        await RunInstallationAsync();
    }

    private void InstallBackToChoice_Click(object sender, RoutedEventArgs e)
    {
        _sounds.Play(SoundCue.Toggle);
        ShowNewInstallStage("choice");
    }

    private void InstallBackToPath_Click(object sender, RoutedEventArgs e)
    {
        _sounds.Play(SoundCue.Toggle);
        ShowNewInstallStage("path");
    }

    private void InstallBackToOptional_Click(object sender, RoutedEventArgs e)
    {
        _sounds.Play(SoundCue.Toggle);
        ShowNewInstallStage("optional");
    }

    private async void InstallContinue_Click(object sender, RoutedEventArgs e)
    {
        _sounds.Play(SoundCue.Toggle);
        // Repeats the enable-state check because the path text or the folder may have changed
        // since the button was enabled.
        if (string.IsNullOrWhiteSpace(NewInstallPath.Text) || (!_automaticInstall && !Directory.Exists(NewInstallPath.Text)))
        {
            ShowNotification(NotificationKind.Warning, "Selecione uma pasta", "Escolha uma pasta existente para continuar.", true);
            return;
        }
        // A false result stops the flow here, before the build check and before any stage change.
        if (!await PrepareOptionalPackagesAsync()) return;
        // Existing installation: make sure it satisfies the MTA requirement.
        if (!_automaticInstall && _currentInstallPlan?.Mta?.MinBuild is { } minimum)
        {
            // A null build, where the probe found none, is treated the same as a build below the
            // plan's minimum.
            var build = await new MtaBuildProbe().GetBuildAsync(NewInstallPath.Text, _lifetimeCancellation.Token);
            if (build is null || build < minimum)
            {
                ShowNotification(NotificationKind.Warning, "MTA incompatível", $"É necessária a build {minimum} ou superior.", true);
                return;
            }
        }
        await UpdateInstallPlanStatusAsync();
        // Goes to the optional-packages stage only when there are package boxes; otherwise it
        // installs directly.
        if (OptionalPackageBoxes().Any()) ShowNewInstallStage("optional"); else await RunInstallationAsync();
    }

    private async void InstallFinish_Click(object sender, RoutedEventArgs e)
    {
        _sounds.Play(SoundCue.Toggle);
        await RunInstallationAsync();
    }

    private async void InstallationCloseButton_Click(object sender, RoutedEventArgs eventArgs)
    {
        _sounds.Play(SoundCue.Toggle);
        // Captures the bumped version so that, after the 150 ms fade, the overlay is hidden only
        // if nothing opened or hid it in the meantime.
        var version = ++_installationOverlayVersion;
        // The fade runs on the composition visual, whose opacity is separate from the XAML Opacity
        // property, which stays at 1 until HideInstallationImmediately sets it.
        var compositor = ElementCompositionPreview.GetElementVisual(InstallationOverlay).Compositor;
        var fade = compositor.CreateScalarKeyFrameAnimation();
        fade.InsertKeyFrame(0, 1);
        fade.InsertKeyFrame(1, 0);
        fade.Duration = TimeSpan.FromMilliseconds(150);
        ElementCompositionPreview.GetElementVisual(InstallationOverlay).StartAnimation("Opacity", fade);

        await Task.Delay(150);
        if (version == _installationOverlayVersion) HideInstallationImmediately();
    }

    /// <summary>
    /// Bumps the version to cancel any pending close. It also stops both the overlay fade and the
    /// endless progress-fill pulse started in PreviewInstallButton_Click, which would otherwise
    /// keep running.
    /// </summary>
    private void HideInstallationImmediately()
    {
        _installationOverlayVersion++;
        InstallationOverlay.Visibility = Visibility.Collapsed;
        InstallationOverlay.Opacity = 0;
        ElementCompositionPreview.GetElementVisual(InstallationOverlay).StopAnimation("Opacity");
        ElementCompositionPreview.GetElementVisual(InstallProgressFill).StopAnimation("Opacity");
    }

    /// <summary>
    /// Used by the compact modal. Choosing a folder unlocks the deferred controls through
    /// ShowInstallSetup; cancelling changes nothing.
    /// </summary>
    private async void InstallFolderPickerButton_Click(object sender, RoutedEventArgs eventArgs)
    {
        var picker = new FolderPicker();
        picker.FileTypeFilter.Add("*");
        InitializeWithWindow.Initialize(picker, WindowNative.GetWindowHandle(this));

        var folder = await picker.PickSingleFolderAsync();
        if (folder is not null) ShowInstallSetup(folder.Path);
    }

    private void InstallAutoMtaButton_Click(object sender, RoutedEventArgs eventArgs)
    {
        _sounds.Play(SoundCue.Toggle);
        // Passes a descriptive sentence instead of a path, so the same labels show that the folder
        // will be decided later.
        ShowInstallSetup("Instalação automática — pasta será definida quando o instalador estiver disponível");
    }

    private void ShowInstallSetup(string folderPath)
    {
        InstallFolderPickerText.Text = folderPath;
        InstallSelectedFolderText.Text = folderPath;
        InstallDeferredControls.Opacity = 1;
        InstallDeferredControls.IsHitTestVisible = true;
        InstallPreviewButton.IsEnabled = true;
    }

    /// <summary>
    /// A Button acts as a checkbox and keeps its state in Tag. Any Tag other than "checked",
    /// including null, counts as unchecked, so the first click checks it. Content, background and
    /// foreground are then set to match the new state.
    /// </summary>
    private void InstallOptionCheckBox_Click(object sender, RoutedEventArgs eventArgs)
    {
        _sounds.Play(SoundCue.Toggle);
        if (sender is not Microsoft.UI.Xaml.Controls.Button button) return;
        var checked_ = string.Equals(button.Tag as string, "checked", StringComparison.Ordinal);
        button.Tag = checked_ ? "unchecked" : "checked";
        button.Content = checked_ ? string.Empty : "\uE73E";
        button.Background = new SolidColorBrush(checked_ ? Windows.UI.Color.FromArgb(255, 72, 72, 72) : Windows.UI.Color.FromArgb(255, 242, 162, 70));
        button.Foreground = new SolidColorBrush(checked_ ? Windows.UI.Color.FromArgb(255, 160, 160, 160) : Microsoft.UI.ColorHelper.FromArgb(255, 21, 21, 26));
    }

    /// <summary>
    /// Switches the compact modal from the form to its progress content and pulses the fill opacity
    /// from .55 to 1 and back every 1050 ms. The pulse repeats until HideInstallationImmediately
    /// stops it.
    /// </summary>
    private void PreviewInstallButton_Click(object sender, RoutedEventArgs eventArgs)
    {
        _sounds.Play(SoundCue.Toggle);
        InstallCompactForm.Visibility = Visibility.Collapsed;
        InstallCompactProgressContent.Visibility = Visibility.Visible;
        InstallSetupModal.Visibility = Visibility.Collapsed;
        InstallProgressModal.Visibility = Visibility.Collapsed;
        AnimateEntrance(InstallCompactProgressContent);

        var visual = ElementCompositionPreview.GetElementVisual(InstallProgressFill);
        var pulse = visual.Compositor.CreateScalarKeyFrameAnimation();
        pulse.InsertKeyFrame(0, .55f);
        pulse.InsertKeyFrame(.5f, 1);
        pulse.InsertKeyFrame(1, .55f);
        pulse.Duration = TimeSpan.FromMilliseconds(1050);
        pulse.IterationBehavior = AnimationIterationBehavior.Forever;
        visual.StartAnimation("Opacity", pulse);
    }

    /// <summary>
    /// Adds 100 ms to the given duration, so the 180 passed by OpenInstallationModal becomes 280.
    /// </summary>
    private static void AnimateOverlayIn(UIElement element, int milliseconds) =>
        Motion.Enter(element, milliseconds + 100, 18f, 0);

    private void OpenSettingsButton_Click(object sender, RoutedEventArgs eventArgs)
    {
        // Settings can only open from the signed-in view; otherwise the click does nothing, not
        // even the sound.
        if (AuthenticatedView.Visibility != Visibility.Visible) return;
        _sounds.Play(SoundCue.Toggle);
        // Bumping the version cancels a close fade still waiting to collapse the overlay.
        _settingsOverlayVersion++;
        SetSettingsSection("General");
        // Appends a BETA marker when the update channel read from the launcher data path is
        // exactly "BETA".
        SettingsVersionText.Text = $"Versão {LauncherVersion.Version} · build {LauncherVersion.Build}"
                                   + (UpdateChannel.Current(LauncherDataPath) == "BETA" ? " · BETA" : "");
        RefreshPreferenceLabels();
        UpdateSettingsSizeButtons();
        SettingsOverlay.Visibility = Visibility.Visible;
        SettingsOverlay.Opacity = 1;
        Motion.Enter(SettingsOverlay, 260, 16f, 0);
    }

    private async void SettingsCloseButton_Click(object sender, RoutedEventArgs eventArgs)
    {
        _sounds.Play(SoundCue.Toggle);
        var version = ++_settingsOverlayVersion;
        var compositor = ElementCompositionPreview.GetElementVisual(SettingsOverlay).Compositor;
        var fade = compositor.CreateScalarKeyFrameAnimation();
        // The fade starts from the current XAML opacity rather than 1, matching whatever value the
        // overlay was opened with.
        fade.InsertKeyFrame(0, (float)SettingsOverlay.Opacity);
        fade.InsertKeyFrame(1, 0);
        fade.Duration = TimeSpan.FromMilliseconds(150);
        ElementCompositionPreview.GetElementVisual(SettingsOverlay).StartAnimation("Opacity", fade);
        await Task.Delay(150);
        if (version == _settingsOverlayVersion) SettingsOverlay.Visibility = Visibility.Collapsed;
    }

    /// <summary>
    /// Used when another overlay takes over. It hides at once, cancels any pending close through
    /// the version bump and stops the fade.
    /// </summary>
    private void HideSettingsImmediately()
    {
        _settingsOverlayVersion++;
        SettingsOverlay.Visibility = Visibility.Collapsed;
        SettingsOverlay.Opacity = 0;
        ElementCompositionPreview.GetElementVisual(SettingsOverlay).StopAnimation("Opacity");
    }

    private void SettingsTab_Click(object sender, RoutedEventArgs eventArgs)
    {
        // The sender's Tag names the section. Senders without a string Tag are ignored, with no
        // sound.
        if ((sender as FrameworkElement)?.Tag is not string section) return;
        _sounds.Play(SoundCue.Toggle);
        SetSettingsSection(section);
    }

        /// <summary>
        /// Caches one SvgImageSource per asset and state; the key doubles as the file name, for
        /// example "general-on" loads general-on.svg. The first request creates and stores the
        /// source, and later requests reuse it.
        /// </summary>
        private SvgImageSource TabIcon(string asset, bool on)
        {
            var key = asset + "-" + (on ? "on" : "off");
            return _tabIcons.TryGetValue(key, out var src) ? src : (_tabIcons[key] = new SvgImageSource(new Uri("ms-appx:///Assets/Figma/" + key + ".svg")));
        }
}
