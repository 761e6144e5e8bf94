/*
 * Covers local persistence and catalog fetching: the product catalog cached on disk, conditional
 * catalog requests keyed by an ETag, the settings file, the installation id and the embedded
 * production configuration. Each test works in its own temporary folder, and several then
 * overwrite a file with malformed content to check that a bad file yields null, the defaults or a
 * fresh value instead of an exception.
 */
using System.Net;
using System.Net.Http.Headers;
using Pridevio.Launcher.Configuration;
using Pridevio.Launcher.Infrastructure;
using Pridevio.Launcher.Platform;

namespace Pridevio.Launcher.Tests;

public sealed class CatalogAndSettingsTests
{
    [Fact]
    public async Task TheCatalogIsFetchedAndServedFromTheCacheAfterwards()
    {
        // Only the catalog path answers; any other path gets 404, so the client must request
        // exactly that path.
        var handler = new StubHandler(request => request.RequestUri!.AbsolutePath == "/launcher/catalog"
            ? StubHandler.Json(new
            {
                version = 3,
                featuredProductId = "p1",
                products = new[] { new { id = "p1", name = "Pridevio RP", subtitle = "Cidade de Vila Nova", platform = "MTA", status = "AVAILABLE",
                    cover = new { url = "https://cdn.test/cover.png" }, socials = new[] { new { platform = "DISCORD", url = "https://discord.test/x" } } } },
                news = new[] { new { productId = "p1", title = "Temporada nova", summary = "Chegou.", targetUrl = "https://site.test/n1" } },
            })
            : StubHandler.Json(null, HttpStatusCode.NotFound, false));
        using var folder = new TempFolder();
        var cache = new LauncherCatalogCache(folder.Path);

        var catalog = await new PridevioApiClient(TestData.Configuration, handler).GetLauncherCatalogAsync(default);
        await cache.WriteAsync(catalog, default);
        var cached = await cache.ReadAsync(default);

        // Reading back nested values (subtitle, cover URL, social platform, news product id) shows
        // they survive the write and read.
        Assert.Equal("Cidade de Vila Nova", cached!.Products[0].Subtitle);
        Assert.Equal("https://cdn.test/cover.png", cached.Products[0].Cover!.Url);
        Assert.Equal("DISCORD", cached.Products[0].Socials[0].Platform);
        Assert.Equal("p1", cached.News[0].ProductId);
        // The file name carries the catalog version, 3 here, so broken JSON at that name must make
        // the next read return null rather than throw.
        File.WriteAllText(folder.Sub("catalog-v3.json"), "{ broken");
        Assert.Null(await cache.ReadAsync(default));
    }

    [Fact]
    public async Task ThePlatformCatalogIsFetchedOnlyWhenItsTagChanged()
    {
        var handler = new StubHandler(request =>
        {
            // Acts as an HTTP validator: a request carrying If-None-Match "v1" gets 304 with no
            // body, and any other request gets the full catalog tagged "v1".
            if (request.Headers.IfNoneMatch.Any(tag => tag.Tag == "\"v1\""))
                return new HttpResponseMessage(HttpStatusCode.NotModified);
            var response = StubHandler.Json(new { version = 1, featuredProductId = "p1", products = new[] { new { id = "p1", name = "Pridevio RP", install = new { available = true, releaseId = "r1", minMtaBuild = 22000 } } } });
            response.Headers.ETag = new EntityTagHeaderValue("\"v1\"");
            return response;
        });
        using var api = new LauncherApiClient(new Uri("https://api.test/"), handler);

        var first = await api.GetCatalogIfChangedAsync(null);
        // Sends back the first tag; on 304 the result must report NotModified, have no catalog and
        // keep the same tag.
        var second = await api.GetCatalogIfChangedAsync(first.ETag);

        Assert.Equal(22000, first.Catalog!.Products[0].Install.MinMtaBuild);
        Assert.Equal("\"v1\"", first.ETag);
        Assert.True(second.NotModified);
        Assert.Null(second.Catalog);
        Assert.Equal("\"v1\"", second.ETag);
    }

    [Fact]
    public async Task SettingsRoundTripAndACorruptOrUnknownFileFallsBackToDefaults()
    {
        using var folder = new TempFolder();
        var store = new LauncherSettingsStore(folder.Path);
        // Before anything is written, the store reports the defaults.
        Assert.Equal(LauncherSettings.Default, await store.ReadAsync(default));

        await store.WriteAsync(new LauncherSettings(LauncherWindowSize.Large, AutoLogin: false, LastProductId: "p1"), default);
        var read = await store.ReadAsync(default);
        Assert.Equal(LauncherWindowSize.Large, read.WindowSize);
        Assert.False(read.AutoLogin);
        Assert.Equal("p1", read.LastProductId);

        // The test treats a windowSize of 7 as unknown, and the whole file must fall back to the
        // defaults, the same as text that isn't JSON.
        File.WriteAllText(folder.Sub("settings.json"), "{\"windowSize\":7}");
        Assert.Equal(LauncherSettings.Default, await store.ReadAsync(default));
        File.WriteAllText(folder.Sub("settings.json"), "not json");
        Assert.Equal(LauncherSettings.Default, await store.ReadAsync(default));
    }

    [Fact]
    public async Task TheInstallationIdIsKeptAndAnInvalidOneReplaced()
    {
        using var folder = new TempFolder();

        // The first call creates the id, and the second must read the same one back.
        var first = await Pridevio.Launcher.Services.InstallationIdentity.GetAsync(folder.Path, default);
        Assert.Equal(first, await Pridevio.Launcher.Services.InstallationIdentity.GetAsync(folder.Path, default));
        // Content that doesn't parse as a GUID must be replaced by a new, valid GUID.
        File.WriteAllText(folder.Sub("installation-id"), "not a guid");
        var replaced = await Pridevio.Launcher.Services.InstallationIdentity.GetAsync(folder.Path, default);

        Assert.NotEqual(first, replaced);
        Assert.True(Guid.TryParse(replaced, out _));
    }

    [Fact]
    public void TheEmbeddedProductionPolicyGivesAnHttpsApiAtTheHostRoot()
    {
        // Load takes no arguments; the test pins the embedded configuration to production, an
        // HTTPS API at the host root and no preferred client path.
        var configuration = LauncherConfigurationLoader.Load();

        Assert.True(configuration.IsProduction);
        Assert.Equal(Uri.UriSchemeHttps, configuration.ApiBaseUri.Scheme);
        Assert.Equal("/", configuration.ApiBaseUri.AbsolutePath);
        Assert.Null(configuration.PreferredMtaExecutablePath);
    }
}
