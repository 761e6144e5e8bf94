/*
 * Keeps the launcher current and starts the game client from the main window. CheckUpdateAsync
 * asks about an update, or runs silently, then downloads the installer, starts it and closes the
 * launcher. It reports a percentage through a local progress handler.
 * LaunchServerAndCloseIfSuccessfulAsync closes any running Multi Theft Auto clients once the user
 * agrees, then starts a new client against a host and port under a cancellable overlay. Both
 * methods share the window-lifetime cancellation token and keep their own busy flag or token
 * source, so a second call while one is running returns at once.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Pridevio.Launcher.Contracts;
using Pridevio.Launcher.Features.Notifications;
using Pridevio.Launcher.Platform;
using Pridevio.Launcher.Services;
using Microsoft.UI.Text;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;

namespace Pridevio.Launcher;

public sealed partial class MainWindow : Window
{
    /// <summary>
    /// Returns false only when the launcher is exiting, either after starting the installer or
    /// after a mandatory update is declined. Otherwise it returns true so the caller carries on. A
    /// call made while another update is running also returns true without doing anything.
    /// </summary>
    private async Task<bool> CheckUpdateAsync(LauncherUpdate update, bool ask, bool mandatory)
    {
        if (_updateBusy) return true;
        _updateBusy = true;
        try
        {
            // An update without a file fails before any dialog appears. The exception reaches the
            // caller.
            var file = update.Latest?.File ?? throw new InvalidDataException("A atualização não possui arquivo disponível.");
            if (ask)
            {
                var body = new StackPanel { Spacing = 8, MaxWidth = 420 };
                // A null Size makes the lifted comparison false, so the size suffix is left out.
                body.Children.Add(new TextBlock { Text = $"Versão {update.Latest?.Version ?? "nova"}{(file.Size > 0 ? $" · {FormatSize(file.Size!.Value)}" : "")}", FontWeight = FontWeights.SemiBold });
                body.Children.Add(new TextBlock { Text = mandatory ? "Atualize o Pridevio Launcher para continuar." : "Uma nova versão do Pridevio Launcher está disponível.", TextWrapping = TextWrapping.Wrap });
                if (!string.IsNullOrWhiteSpace(update.Latest?.Notes)) body.Children.Add(new ScrollViewer { MaxHeight = 160, Content = new TextBlock { Text = update.Latest.Notes.Trim(), TextWrapping = TextWrapping.Wrap, Opacity = .8 } });
                var dialog = new ContentDialog { XamlRoot = RootGrid.XamlRoot, Title = mandatory ? "Atualização obrigatória" : "Atualização disponível", Content = body, PrimaryButtonText = "Atualizar agora", CloseButtonText = mandatory ? "Sair" : "Depois" };
                // Declining an optional update leaves only a notice. Declining a mandatory one
                // closes the launcher.
                if (await dialog.ShowAsync() != ContentDialogResult.Primary) { if (mandatory) { ExitLauncher(); return false; } ShowUpdateNotice(update); return true; }
            }
            // Only the EXE kind can be started with the silent installer switches used below. This
            // check runs after the dialog, so the user has already chosen to update.
            if (file.Kind != "EXE") throw new InvalidDataException("Este instalador ainda não é compatível com a atualização automática.");
            if (!ask) NotifyInTray("Atualizando o Pridevio Launcher", "O launcher reabre sozinho em instantes.");
            // Shared with OnBytes so the text changes only when the whole percentage changes, not
            // on every progress report.
            int lastShown = -1;
            // A Progress<T> created here posts OnBytes back to the UI thread, which lets it touch
            // the text controls.
            var progress = new Progress<long>(OnBytes);
            UpdateNoticeButton.IsEnabled = false; CheckUpdateButton.IsEnabled = false;
            UpdateNoticeButton.Visibility = Visibility.Visible;
            using var downloader = new SecureDownloader(new TrustedDownloadPolicy(["api.downloads.example", "cdn.downloads.example"]));
            string installer;
            try
            {
                installer = await downloader.StageUpdateAsync(file, Path.Combine(LauncherDataPath, "updates"), _lifetimeCancellation.Token, progress);
                // The installer runs hidden with no prompts and is asked to close running
                // applications, which includes this launcher. A failed start (a declined elevation
                // prompt) gives the buttons back like a failed download.
                if (Process.Start(new ProcessStartInfo(installer) { UseShellExecute = true, Arguments = "/SP- /VERYSILENT /SUPPRESSMSGBOXES /NORESTART /CLOSEAPPLICATIONS", WindowStyle = ProcessWindowStyle.Hidden }) == null) throw new IOException("Não foi possível iniciar a atualização.");
            }
            catch
            {
                // The buttons are turned back on for both a failed download and a failed start, so
                // the user can try again. The notice button stays visible.
                UpdateNoticeButton.IsEnabled = true; CheckUpdateButton.IsEnabled = true;
                CheckUpdateButton.Content = "Verificar atualizações";
                throw;
            }
            // The installer was told to close running applications, so the launcher leaves on its
            // own first.
            ExitLauncher();
            return false;
            void OnBytes(long bytes)
            {
                // The value is capped at 100 in case more bytes arrive than announced. For
                // example, 500,000 of 2,000,000 bytes gives 25. An unknown or zero size always
                // shows 0.
                int value = file.Size is > 0 ? (int)Math.Min(100, bytes * 100 / file.Size.Value) : 0;
                if (value == lastShown) return;
                lastShown = value;
                string text = $"Baixando atualização {value}%";
                LoadingStatusText.Text = text; UpdateNoticeButton.Content = text; CheckUpdateButton.Content = text;
            }
        }
        finally { _updateBusy = false; }
    }

    /// <summary>
    /// Any exception from building or showing the dialog counts as a "no", so callers only ever get
    /// a yes or no answer.
    /// </summary>
    private async Task<bool> ConfirmActionAsync(string title, string message, string yes, string no)
    {
        try
        {
            var dialog = new ContentDialog
            {
                XamlRoot = RootGrid.XamlRoot,
                Title = title,
                Content = new TextBlock { Text = message, TextWrapping = TextWrapping.Wrap, MaxWidth = 380 },
                PrimaryButtonText = yes,
                CloseButtonText = no,
                DefaultButton = ContentDialogButton.Primary
            };
            return await dialog.ShowAsync() == ContentDialogResult.Primary;
        }
        catch (Exception)
        {
            return false;
        }
    }

    private async void SelectFolder_Click(object sender, RoutedEventArgs e)
    {
        try
        {
            // The "*" filter and the window-handle setup both prepare the WinRT picker to run from
            // this desktop window.
            var picker = new Windows.Storage.Pickers.FolderPicker { FileTypeFilter = { "*" } };
            WinRT.Interop.InitializeWithWindow.Initialize(picker, WinRT.Interop.WindowNative.GetWindowHandle(this));
            var folder = await picker.PickSingleFolderAsync();
            // A null folder means the user cancelled, so nothing happens.
            if (folder is null) return;

            _sounds.Play(SoundCue.Toggle);
            ShowInstallSetup(folder.Path);
        }
        catch (Exception)
        {
            ShowNotification(NotificationKind.Error, "Não foi possível abrir pastas", "Tente selecionar a pasta novamente.", true);
        }
    }

    private async Task<bool> LaunchServerAndCloseIfSuccessfulAsync(LauncherProduct product, DateTimeOffset? ticketExpiry, string host, int port)
    {
        // A non-null token source means a launch is already running. A second request is refused
        // with false.
        if (_playLaunchCancellation is not null) return false;
        if (!_mtaClient.TryFindClient(out var executablePath))
        {
            ShowNotification(NotificationKind.Error, "Multi Theft Auto não encontrado", "Instale o MTA 1.7 e tente novamente.", true);
            return false;
        }

        // The running clients are captured before the dialog. The same list is closed and disposed
        // later on every path through the try block.
        var runningClients = _mtaClient.GetRunningClients();
        var launchSucceeded = false;

        try
        {
            if (runningClients.Count > 0)
            {
                var confirmation = new ContentDialog
                {
                    XamlRoot = RootGrid.XamlRoot,
                    Title = "Multi Theft Auto já está aberto",
                    Content = "Para entrar no servidor selecionado, o MTA atual precisa ser encerrado. Deseja fechá-lo e continuar?",
                    PrimaryButtonText = "Encerrar e jogar",
                    CloseButtonText = "Cancelar",
                    DefaultButton = ContentDialogButton.Primary
                };
                if (await confirmation.ShowAsync() != ContentDialogResult.Primary) return false;
            }

            // Linked to the window-lifetime token, so closing the window also cancels a launch in
            // progress.
            _playLaunchCancellation = CancellationTokenSource.CreateLinkedTokenSource(_lifetimeCancellation.Token);
            var token = _playLaunchCancellation.Token;
            ShowPlayOverlay($"Entrando em {GetJoinDestination(product)}…", .14);

            if (runningClients.Count > 0)
            {
                PlayOverlayStatusText.Text = "Encerrando o Multi Theft Auto…";
                if (!await _mtaClient.CloseRunningClientsAsync(runningClients, token))
                    throw new InvalidOperationException("O Multi Theft Auto ainda está em execução.");
            }

            token.ThrowIfCancellationRequested();
            // The ticket is checked after closing old clients because that wait can outlast the
            // ticket.
            if (ticketExpiry is { } expiry && expiry <= DateTimeOffset.UtcNow)
                throw new InvalidOperationException("O ticket expirou. Entre na fila novamente.");

            PlayOverlayStatusText.Text = "Abrindo o Multi Theft Auto…";
            SetPlayOverlayProgress(.62);
            using var launchedClient = _mtaClient.Start(executablePath, host, port);
            await Task.Delay(450, token);
            // The launch counts as failed only if the started process has exited and no client is
            // found running.
            if (launchedClient.HasExited && !_mtaClient.HasRunningClient())
                throw new InvalidOperationException("O Multi Theft Auto fechou antes de iniciar.");

            // This is set before the final pause, so a cancellation during that pause still
            // returns true.
            launchSucceeded = true;
            OnLauncherStartedMta();
            SetPlayOverlayProgress(1);
            _sounds.Play(SoundCue.LoginSucceeded);
            ShowNotification(NotificationKind.Success, "Abrindo servidor", "O Multi Theft Auto foi iniciado no servidor selecionado.", true);
            await Task.Delay(180, token);
        }
        catch (OperationCanceledException)
        {
            ShowNotification(NotificationKind.Warning, "Entrada cancelada", "A abertura do servidor foi cancelada.", true);
        }
        catch (Exception ex)
        {
            ShowNotification(NotificationKind.Error, "Não foi possível abrir o MTA", ex.Message, true);
        }
        finally
        {
            // The early return after a declined dialog also passes through here. HidePlayOverlay
            // runs even though the overlay was never shown.
            foreach (var runningClient in runningClients) runningClient.Dispose();
            HidePlayOverlay();
            _playLaunchCancellation?.Dispose();
            _playLaunchCancellation = null;
        }

        return launchSucceeded;
    }
}
