/*
 * Picks the launcher's primary action for the selected product and refreshes the channel selector.
 * It resolves the product from the catalog, chooses a channel and repopulates the selector. It
 * then checks online presence, the installed release and the MTA state, and ends in exactly one
 * SetPrimary call. The install and MTA check runs off the UI thread, and its result is cached per
 * product. A ticket counter makes a call whose await was overtaken by a newer call, a started
 * queue or a changed selection return without touching the action bar.
 */
using Pridevio.Launcher.Infrastructure;
using Pridevio.Launcher.Platform;
using Pridevio.Launcher.Services;
using Microsoft.UI;
using Microsoft.UI.Input;
using Microsoft.UI.Windowing;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Media;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Linq;
using System.Threading.Tasks;
using System.Text.Json;
using Windows.ApplicationModel.DataTransfer;
using Windows.Foundation;
using Windows.Media.Playback;
using Windows.Graphics;
using Windows.System;
using Windows.UI;

namespace Pridevio.Launcher;

public sealed partial class MainWindow
{
    private enum MtaStatus
    {
        Ok, Missing, Outdated,
    }

    private async Task UpdatePlatformSelectionAsync(string productId)
    {
        using var perfScope = new PerfScope("UpdatePlatformSelectionAsync");
        // Each call takes a fresh ticket, and the check after the await compares against it.
        var ticket = ++this._selectionTicket;
        var product = this._platformCatalog?.Products?.FirstOrDefault(p => p.Id == productId);
        // This runs before the null check, so a selected product missing from the catalog shows
        // "—".
        if (this._selectedProduct?.Product.Id == productId) this.HomeVersionText.Text = $"Versão: {product?.Install?.Version ?? "—"}";
        if (product is null || this._selectedProduct?.Product.Id != productId) return;
        var status = this._platformStatus?.Products?.FirstOrDefault(p => p.Id == productId);
        var channels = (product.Channels ?? Array.Empty<Channel>())
            .Select(c => new ChannelChoice(c, status?.Channels?.FirstOrDefault(s => s.Id == c.Id)))
            .ToArray();
        var selectedId = this._currentChannel?.Channel.Id;
        var preferredId = this._preferredChannels.GetValueOrDefault(productId);
        // Channel precedence: the current selection, then the remembered preference, then the
        // default channel, then the first one. The result is null when there are no channels.
        this._currentChannel = channels.FirstOrDefault(c => c.Channel.Id == selectedId)
            ?? channels.FirstOrDefault(c => c.Channel.Id == preferredId)
            ?? channels.FirstOrDefault(c => c.Channel.IsDefault == true)
            ?? channels.FirstOrDefault();
        // The flag is raised only around the programmatic selector updates and is cleared before
        // any await.
        this._settingChannels = true;
        // A key such as "p1|a|b" (the product id plus its channel ids) detects a changed channel
        // set. The ItemsSource is rebound only then; otherwise the existing items are refreshed in
        // place.
        var shown = $"{productId}|{string.Join("|", channels.Select(c => c.Channel.Id))}";
        if (shown != this._shownChannels)
        {
            this._shownChannels = shown;
            this.ChannelSelector.DisplayMemberPath = nameof(ChannelChoice.Label);
            this.ChannelSelector.ItemsSource = channels;
        }
        else
        {
            this.ChannelSelector.RefreshItems(channels, this._currentChannel);
        }
        this.ChannelSelector.Visibility = channels.Length > 0 ? Visibility.Visible : Visibility.Collapsed;
        this.ChannelSelector.SelectedItem = this._currentChannel;
        this._settingChannels = false;
        // While a queue cancellation source exists, the selector is updated but the action bar is
        // left alone.
        if (this._queueCancellation is not null) return;

        this._presenceMode = ActionBarState.Evaluate(this._mtaRunning, this._presence, productId, this.SinceMtaClosed());
        this._elsewhereNotice = this._presenceMode == PresenceMode.ElsewhereOnline
            ? ActionBarState.DescribePresence(this._presenceMode, this._presence) : null;
        // Connected or Connecting presence overrides every install and channel check, and shows a
        // disabled "playing" action.
        if (this._presenceMode is PresenceMode.Connected or PresenceMode.Connecting)
        {
            this.SetPrimary("playing", "Jogando", ActionBarState.DescribePresence(this._presenceMode, this._presence), false);
            return;
        }
        var install = product.Install;
        if (install?.Available == true && install.ReleaseId is not null)
        {
            // A cached check is reused unless the product's MinMtaBuild has changed since it was
            // stored.
            if (!this._installCache.TryGetValue(productId, out var cached) || cached.MinBuild != install.MinMtaBuild)
            {
                var minBuild = install.MinMtaBuild;
                ((string ReleaseId, PackageManifest Manifest)? Installed, MtaStatus Mta) check = await Task.Run(async () =>
                {
                    (string ReleaseId, PackageManifest Manifest)? installed = await InstalledStore().LoadAsync(productId, "resources");
                    var build = this._mtaClient.GetMtaBuild();
                    // Missing means no GTA directory was found. Outdated means the build is below
                    // MinimumMtaBuild or below the product's own minimum.
                    var mta = !this._mtaClient.TryFindGtaDirectory(out _)
                        ? MtaStatus.Missing
                        : build < MinimumMtaBuild || (minBuild.HasValue && MinBuildFrom(build) < minBuild.Value)
                            ? MtaStatus.Outdated : MtaStatus.Ok;
                    return (installed, mta);
                });
                // The result is discarded if another call started, a queue began or the selection
                // changed during the await.
                if (ticket != this._selectionTicket || this._queueCancellation is not null
                    || this._selectedProduct?.Product.Id != productId) return;
                cached = new InstallCheck(check.Installed?.ReleaseId, check.Mta, minBuild);
                // Only found installations are cached, so a missing install is checked again on
                // the next call.
                if (check.Installed.HasValue)
                    this._installCache[productId] = cached;
            }
            string? mtaDir;
            if (cached.ReleaseId is null || cached.Mta == MtaStatus.Missing)
            {
                // The out value is not read. The found-or-not result only picks the message:
                // install MTA and files, or GTA is needed.
                this.SetPrimary("install", "Instalar", this._mtaClient.TryFindGtaDirectory(out mtaDir)
                    ? "Instale o MTA e os arquivos do Pridevio para jogar"
                    : "O GTA San Andreas é necessário para jogar", true);
                return;
            }
            if (cached.Mta == MtaStatus.Outdated)
            {
                this.SetPrimary("update", "Atualizar", "O Multi Theft Auto precisa ser atualizado", true);
                return;
            }
            // A differing installed release id, compared case-insensitively, offers an update.
            if (!string.Equals(cached.ReleaseId, install.ReleaseId, StringComparison.OrdinalIgnoreCase))
            {
                this.SetPrimary("update", "Atualizar", $"Atualização disponível: {install.Title ?? install.Version ?? "nova versão"}", true);
                return;
            }
        }
        else if (product.Install?.Available == false)
        {
            this.SetPrimary("unavailable", "Indisponível", "Instalação ainda não publicada", false);
            return;
        }
        // Channel state is checked only after the install checks pass, or when the product has no
        // release to install.
        if (channels.Length > 0)
        {
            var state = this._currentChannel?.Status?.State;
            if (state == "MAINTENANCE")
            {
                var info = this._currentChannel?.Status?.Maintenance ?? this._currentChannel?.Channel.Maintenance;
                this.SetPrimary("maintenance", "Indisponível",
                    ActionBarState.DescribeMaintenance(info, DateTimeOffset.UtcNow, TimeZoneInfo.Local), false);
                return;
            }
            // Any state other than ONLINE or FULL, including a missing status, makes the product
            // unavailable.
            if (state is not ("ONLINE" or "FULL"))
            {
                this.SetPrimary("unavailable", "Indisponível", state == "MAINTENANCE" ? "Servidor em manutenção" : "Servidor offline ou sem status", false);
                return;
            }
            if (state == "FULL")
            {
                this.SetPrimary("queue", "Entrar na fila", "Servidor cheio, aguarde na fila para jogar", true);
                return;
            }
        }
        // The fallback is also reached when the product has no channels at all.
        this.SetPrimary("play", "Jogar", "Pronto para jogar", true);
    }
}
