using System.Security.Cryptography;
using System.Text;
using Microsoft.UI.Xaml.Media.Imaging;
using Pridevio.Launcher.Platform;

namespace Pridevio.Launcher.Services;

/// <summary>
/// Loads catalog images, keeping each download in a per-user disk cache keyed by its address, and
/// decodes them at the frame size asked for, so large covers never sit in memory at full size.
/// </summary>
public sealed class LauncherImageCache
{
    private readonly Uri _apiBase;
    private readonly HttpClient _http = new(new SocketsHttpHandler { AllowAutoRedirect = false }) { Timeout = TimeSpan.FromSeconds(20) };
    private readonly string _directory = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Pridevio", "Launcher", "cache", "images");

    public LauncherImageCache(Uri apiBase)
    {
        _apiBase = apiBase;
        LauncherUserAgent.Configure(_http);
    }

    /// <summary>
    /// Null for a missing address or one that is not HTTPS. Relative addresses are read against the
    /// API. frameWidth and frameHeight are design units; pixelsPerDesignUnit turns them into pixels.
    /// </summary>
    public async Task<BitmapImage?> GetAsync(string? url, CancellationToken cancellationToken, int frameWidth, int frameHeight, double pixelsPerDesignUnit)
    {
        if (string.IsNullOrWhiteSpace(url) || !Uri.TryCreate(_apiBase, url, out var uri) || uri.Scheme != Uri.UriSchemeHttps)
        {
            return null;
        }

        var path = Path.Combine(_directory, Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(uri.AbsoluteUri))));
        if (!File.Exists(path))
        {
            var bytes = await _http.GetByteArrayAsync(uri, cancellationToken);
            Directory.CreateDirectory(_directory);
            await File.WriteAllBytesAsync(path + ".tmp", bytes, cancellationToken);
            File.Move(path + ".tmp", path, true);
        }

        // Only the longer side the frame needs is set, so the image keeps its aspect ratio.
        var bitmap = new BitmapImage();
        if (frameWidth > 0 && frameWidth >= frameHeight) bitmap.DecodePixelWidth = (int)Math.Ceiling(frameWidth * pixelsPerDesignUnit);
        else if (frameHeight > 0) bitmap.DecodePixelHeight = (int)Math.Ceiling(frameHeight * pixelsPerDesignUnit);
        await using var stream = File.OpenRead(path);
        await bitmap.SetSourceAsync(stream.AsRandomAccessStream());
        return bitmap;
    }
}
