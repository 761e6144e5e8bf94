/*
 * Turns a queue result into the mtasa address to connect to. It accepts only a DIRECT state, or a
 * READY state with an unexpired ticket.
 */
using System;
using System.IO;

namespace Pridevio.Launcher.Platform;

public static class QueueConnectionPolicy
{
    public static Uri Validate(QueueResult result, DateTimeOffset now)
    {
        if (result.State is not ("READY" or "DIRECT")) throw new InvalidDataException("O canal ainda não autorizou a entrada.");
        // A READY result with no ticket or no expiry counts as expired, because the fallback value
        // now fails the strictly-later test.
        if (result.State == "READY" && (result.Ticket?.ExpiresAt ?? now) <= now) throw new InvalidDataException("O ticket de entrada expirou ou não foi informado.");
        if (!Uri.TryCreate(result.Connect?.Uri, UriKind.Absolute, out var uri) || !string.Equals(uri.Scheme, "mtasa", StringComparison.OrdinalIgnoreCase)
            || string.IsNullOrEmpty(uri.Host) || uri.Port is < 1 or > 65535 || !string.IsNullOrEmpty(uri.UserInfo)
            || !string.IsNullOrEmpty(uri.Query) || !string.IsNullOrEmpty(uri.Fragment) || uri.AbsolutePath is not ("" or "/"))
            throw new InvalidDataException("Endereço do canal inválido.");
        if (!string.Equals(uri.Host, result.Connect?.Host, StringComparison.OrdinalIgnoreCase) || uri.Port != result.Connect?.Port)
            throw new InvalidDataException("Endereço do canal inconsistente.");
        return uri;
    }
}
