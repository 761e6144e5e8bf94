/*
 * Handles the settings overlay, the window-size preference, the title-bar buttons, links to the
 * official website and the wording of API errors, all on the main window. Choosing a settings
 * section shows its panel, highlights its tab, starts a refresh of installed servers for the Legal
 * section and animates the panel only while the overlay is open. A size choice is applied to the
 * window first and saved afterwards, so a failed save still leaves the new size in effect for the
 * session. Messages go through ShowNotification, which drops them if the notification host is not
 * set.
 */
using System;
using System.Diagnostics;
using Microsoft.UI.Windowing;
using Microsoft.UI.Xaml;
using Pridevio.Launcher.Features.Authentication;
using Pridevio.Launcher.Features.Notifications;
using Pridevio.Launcher.Infrastructure;
using Pridevio.Launcher.Services;

namespace Pridevio.Launcher;

public sealed partial class MainWindow : Window
{
    private void SetSettingsSection(string section)
    {
        using var performance = new PerfScope("SetSettingsSection");
        // Any string other than the three named sections picks the general panel as the one to
        // animate.
        var nextPanel = section switch
        {
            "Account" => SettingsAccountPanel,
            "Legal" => SettingsLegalPanel,
            "Integrations" => SettingsIntegrationsPanel,
            _ => SettingsGeneralPanel
        };

        // Each panel's visibility is set by exact string match, so one of the four names shows
        // exactly one panel.
        SettingsGeneralPanel.Visibility = section == "General" ? Visibility.Visible : Visibility.Collapsed;
        SettingsAccountPanel.Visibility = section == "Account" ? Visibility.Visible : Visibility.Collapsed;
        SettingsLegalPanel.Visibility = section == "Legal" ? Visibility.Visible : Visibility.Collapsed;
        SettingsIntegrationsPanel.Visibility = section == "Integrations" ? Visibility.Visible : Visibility.Collapsed;

        // The last argument marks the tab as selected; each tab passes its own icon key to
        // ApplyTabState.
        ApplyTabState(SettingsGeneralTab, SettingsGeneralTabIcon, "nav-general", section == "General");
        ApplyTabState(SettingsLegalTab, SettingsLegalTabIcon, "nav-install", section == "Legal");
        ApplyTabState(SettingsAccountTab, SettingsAccountTabIcon, "nav-account", section == "Account");
        ApplyTabState(SettingsIntegrationsTab, SettingsIntegrationsTabIcon, "nav-about", section == "Integrations");

        if (section == "Legal")
        {
            // The refresh task is discarded, so switching sections does not wait for the server
            // list to load.
            _ = RefreshInstalledServersAsync();
        }

        // The entrance animation runs only when the overlay is already visible; while it is
        // hidden, only the visibility is set.
        if (SettingsOverlay.Visibility == Visibility.Visible)
        {
            Motion.Enter(nextPanel);
        }
    }

    private async void SettingsSize_Click(object sender, RoutedEventArgs eventArgs)
    {
        // The button's Tag must name an enum member, and the match is case-sensitive: "Medium"
        // gives LauncherWindowSize.Medium, but "medium" or a missing Tag returns without any
        // effect.
        if (sender is not FrameworkElement { Tag: string value } || !Enum.TryParse<LauncherWindowSize>(value, out var size))
        {
            return;
        }

        _sounds.Play(SoundCue.Toggle);
        _launcherWindowSize = size;
        // The window is resized and the buttons restyled before the write, so the change shows
        // even if saving fails.
        ResizeWindow(GetWindowSize(ApplicationWindowSize));
        UpdateSettingsSizeButtons();

        try
        {
            // The record copy also sets SizeChosen, so the stored settings record that the user
            // picked a size.
            _localSettings = _localSettings with
            {
                WindowSize = _launcherWindowSize,
                SizeChosen = true
            };
            // Cancellation through the window's lifetime token is caught below and produces no
            // notification.
            await _settingsStore.WriteAsync(_localSettings, _lifetimeCancellation.Token);
            ShowNotification(NotificationKind.Success, "Tamanho atualizado", "A preferência foi salva neste dispositivo.");
        }
        catch (OperationCanceledException)
        {
        }
        catch (Exception)
        {
            // Any other write error keeps the in-memory size and only warns that it will not be
            // remembered.
            ShowNotification(NotificationKind.Warning, "Preferência não salva", "O tamanho será mantido apenas até o launcher ser fechado.");
        }
    }

    private void UpdateSettingsSizeButtons()
    {
        var selectedStyle = (Style)RootGrid.Resources["PridevioSettingsChoiceSelectedButtonStyle"];
        var normalStyle = (Style)RootGrid.Resources["PridevioSettingsChoiceButtonStyle"];
        // Only the button matching the current size gets the selected style; the other two are
        // reset to the normal style.
        SettingsSmallButton.Style = _launcherWindowSize == LauncherWindowSize.Small ? selectedStyle : normalStyle;
        SettingsMediumButton.Style = _launcherWindowSize == LauncherWindowSize.Medium ? selectedStyle : normalStyle;
        SettingsLargeButton.Style = _launcherWindowSize == LauncherWindowSize.Large ? selectedStyle : normalStyle;
    }

    private void UnavailableSetting_Click(object sender, RoutedEventArgs eventArgs)
    {
        _sounds.Play(SoundCue.Toggle);
        ShowNotification(NotificationKind.Warning, "Em preparação", "Esta configuração será disponibilizada em uma próxima atualização.");
    }

    private void ManageAccountButton_Click(object sender, RoutedEventArgs eventArgs)
    {
        _sounds.Play(SoundCue.Toggle);
        OpenOfficialWebsite("/account/settings");
    }

    private void MinimizeButton_Click(object sender, RoutedEventArgs eventArgs)
    {
        // Minimizing needs an OverlappedPresenter; with any other presenter, the click does
        // nothing.
        if (_appWindow.Presenter is OverlappedPresenter presenter)
        {
            presenter.Minimize();
        }
    }

    /// <summary>
    /// Makes the close request Alt+F4 and the taskbar make (SC_CLOSE), which raises AppWindow.Closing, so
    /// OnAppWindowClosing decides between hiding in the tray and closing; Window.Close would skip it.
    /// </summary>
    private void CloseButton_Click(object sender, RoutedEventArgs eventArgs) =>
        PostMessage(WinRT.Interop.WindowNative.GetWindowHandle(this), 0x0112 /* WM_SYSCOMMAND */, 0xF060 /* SC_CLOSE */, 0);

    /// <summary>
    /// The path is appended to OfficialWebsiteBaseUrl by OpenOfficialWebsite.
    /// </summary>
    private void ForgotPasswordButton_Click(object sender, RoutedEventArgs eventArgs) =>
        OpenOfficialWebsite("/auth/forgot");

    private void RegisterButton_Click(object sender, RoutedEventArgs eventArgs) =>
        OpenOfficialWebsite("/auth/register");

    private void OpenOfficialWebsite(string path)
    {
        try
        {
            // UseShellExecute must be true so the URL opens in the default browser; without it,
            // .NET would try to run the URL as a program.
            Process.Start(new ProcessStartInfo($"{OfficialWebsiteBaseUrl}{path}") { UseShellExecute = true });
        }
        catch
        {
            // Every exception from starting the process ends up as this error notification.
            ShowNotification(NotificationKind.Error, "Navegador indisponível", "Não foi possível abrir o navegador padrão.");
        }
    }

    /// <summary>
    /// Throws if called before _authentication is assigned.
    /// </summary>
    private AuthenticationWorkflow RequireAuthentication() =>
        _authentication ?? throw new InvalidOperationException("O launcher não foi inicializado.");

    /// <summary>
    /// The four known codes get fixed Portuguese text, and any other code falls back to the
    /// exception's own Message.
    /// </summary>
    private static string MapApiError(PridevioApiException exception) => exception.Code switch
    {
        "USER_OR_PASSWORD_INCORRECT" => "Usuário ou senha incorretos.",
        "TOO_MANY_AUTH_ATTEMPTS" => "Muitas tentativas de acesso. Aguarde alguns minutos antes de tentar novamente.",
        "AUTH_PROTECTION_UNAVAILABLE" => "A proteção de login está temporariamente indisponível. Tente novamente em instantes.",
        "PIN_INVALID_OR_EXPIRED" => "O código informado é inválido ou expirou.",
        _ => exception.Message
    };

    /// <summary>
    /// These titles use the same codes as MapApiError, so each message has a matching heading.
    /// </summary>
    private static string GetApiErrorTitle(PridevioApiException exception) => exception.Code switch
    {
        "USER_OR_PASSWORD_INCORRECT" => "Dados incorretos",
        "TOO_MANY_AUTH_ATTEMPTS" => "Muitas tentativas",
        "AUTH_PROTECTION_UNAVAILABLE" => "Proteção indisponível",
        "PIN_INVALID_OR_EXPIRED" => "Código inválido",
        _ => "Não foi possível continuar"
    };

    private void ShowNotification(
        NotificationKind kind,
        string title,
        string message,
        bool playSound = true)
    {
        // The null-conditional call drops the notification when _notifications is null; sound
        // plays unless playSound is false.
        _notifications?.Show(new NotificationRequest(kind, title, message, PlaySound: playSound));
    }
}
