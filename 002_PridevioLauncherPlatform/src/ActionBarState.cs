namespace Pridevio.Launcher.Platform;

using System;

// Launcher in-client payload states, as a pure function of (MTA running, presence).
public static class ActionBarState {
    /// <summary>
    /// Used whenever the maintenance message is null or whitespace; it already ends in a period, so
    /// nothing is appended.
    /// </summary>
    public const string DefaultMaintenanceMessage = "Estamos em manutenção.";
    /// <summary>
    /// Presence still reads online for a short while after the MTA closes; within these 90 seconds
    /// that is not taken as another computer.
    /// </summary>
    public static readonly TimeSpan ExitGrace = TimeSpan.FromSeconds(90);

    // Presence counts as "here" when it is online and either no product is asked for, the
    // channel names no product, or the products match.
    public static PresenceMode Evaluate(bool mtaRunning, Presence presence,
        string productId = null, TimeSpan? sinceMtaClosed = null) {
        // A null presence is never "here". Product ids compare ignoring case, so "abc" matches
        // "ABC".
        var onlineHere = presence is { Online: true }
            && (productId == null || presence.Channel?.ProductId == null
                || string.Equals(presence.Channel.ProductId, productId, StringComparison.OrdinalIgnoreCase));

        // While the MTA runs, the grace never applies; only the product match decides Connected
        // versus Connecting.
        if (mtaRunning)
            return onlineHere ? PresenceMode.Connected : PresenceMode.Connecting;

        // Shortly after the MTA closes, a grace keeps the state Normal instead of
        // reading the still-online presence as another computer.
        if (onlineHere && sinceMtaClosed is { } gap && gap < ExitGrace)
            return PresenceMode.Normal;

        // Without a gap value the grace cannot apply, so an online presence with the MTA closed
        // always reads as another computer.
        return onlineHere ? PresenceMode.ElsewhereOnline : PresenceMode.Normal;
    }

    // Name that addresses a channel for the player. Channels without a name are told by their
    // label; "Servidor" is the fallback.
    public static string ChannelName(string name, string label) {
        // Both inputs are trimmed, so " Alpha " becomes "Alpha" and label " 2 " becomes "Servidor
        // 2".
        if (!string.IsNullOrWhiteSpace(name))
            return name.Trim();
        if (!string.IsNullOrWhiteSpace(label))
            return $"Servidor {label.Trim()}";
        return "Servidor";
    }

    /// <summary>
    /// A null channel falls through to the plain "Servidor".
    /// </summary>
    public static string ChannelName(PresenceChannel channel) =>
        ChannelName(channel?.Name, channel?.Label);

    // Status sentences. Only the three normal modes speak; every other mode yields "".
    public static string DescribePresence(PresenceMode mode, Presence presence) => mode switch {
        PresenceMode.Connected => $"Conectado em {ChannelName(presence?.Channel)}",
        PresenceMode.Connecting => "Conectando ao servidor…",
        PresenceMode.ElsewhereOnline => $"Sua conta está conectada em {ChannelName(presence?.Channel)} em outro computador",
        _ => "",
    };

    // Maintenance tolerates messages typed with or without ending punctuation and appends the
    // return time when one is known.
    public static string DescribeMaintenance(MaintenanceInfo maintenance, DateTimeOffset now, TimeZoneInfo zone) {
        var message = string.IsNullOrWhiteSpace(maintenance?.Message) ? DefaultMaintenanceMessage : maintenance.Message.Trim();
        // The message is never empty here, so indexing the last character is safe; "Voltamos"
        // becomes "Voltamos.".
        if (message[^1] is not ('.' or '!' or '?'))
            message += ".";

        if (maintenance?.Until is not { } until)
            return message;
        // A return time already passed yields a vague sentence instead of a time in the past.
        if (until <= now)
            return $"{message} Voltamos em instantes";

        // Both instants go to the same zone before comparing dates; a return at 02:00 the next
        // local day prints as "dd/MM, HH:mm", not as a bare hour.
        var local = TimeZoneInfo.ConvertTime(until, zone);
        var today = TimeZoneInfo.ConvertTime(now, zone).Date;
        var when = local.Date == today ? local.ToString("HH:mm") : local.ToString("dd/MM, HH:mm");
        return $"{message} Previsão de retorno: {when}";
    }
}
