/*
 * Accepts a download URL only if it is absolute HTTPS on the default port, carries no credentials,
 * and uses an allow-listed host.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace Pridevio.Launcher.Platform;

public sealed class TrustedDownloadPolicy(IEnumerable<string> hosts)
{
    private readonly HashSet<string> _hosts = new(hosts, StringComparer.OrdinalIgnoreCase);

    public Uri Validate(string url)
    {
        if (!Uri.TryCreate(url, UriKind.Absolute, out var uri) ||
            uri.Scheme != Uri.UriSchemeHttps || !uri.IsDefaultPort ||
            !string.IsNullOrEmpty(uri.UserInfo) || !_hosts.Contains(uri.IdnHost))
            throw new InvalidDataException("Endereço de download não confiável.");
        return uri;
    }
}
