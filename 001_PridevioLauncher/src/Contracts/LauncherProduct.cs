using System.Text.Json.Serialization;

namespace Pridevio.Launcher.Contracts;

/// <summary>An image the catalog points at, loaded through the launcher's image cache.</summary>
public sealed record LauncherImage(
    [property: JsonPropertyName("url")] string? Url);

/// <summary>A social or community link of a product; Platform is WEBSITE, INSTAGRAM, DISCORD, YOUTUBE, TIKTOK, TELEGRAM or OTHER.</summary>
public sealed record PridevioSocial(
    [property: JsonPropertyName("platform")] string Platform,
    [property: JsonPropertyName("url")] string Url);

/// <summary>One server of the public catalog, as the home view lists it.</summary>
public sealed record LauncherProduct(
    [property: JsonPropertyName("id")] string Id,
    [property: JsonPropertyName("name")] string Name,
    [property: JsonPropertyName("subtitle")] string? Subtitle,
    [property: JsonPropertyName("platform")] string Platform,
    [property: JsonPropertyName("status")] string Status,
    [property: JsonPropertyName("connectionHost")] string? ConnectionHost,
    [property: JsonPropertyName("connectionPort")] int? ConnectionPort,
    [property: JsonPropertyName("cover")] LauncherImage? Cover,
    [property: JsonPropertyName("background")] LauncherImage? Background,
    [property: JsonPropertyName("socials")] IReadOnlyList<PridevioSocial> Socials);

/// <summary>A news item; ProductId ties it to one product's home.</summary>
public sealed record LauncherNews(
    [property: JsonPropertyName("productId")] string? ProductId,
    [property: JsonPropertyName("title")] string Title,
    [property: JsonPropertyName("summary")] string Summary,
    [property: JsonPropertyName("targetUrl")] string? TargetUrl,
    [property: JsonPropertyName("cover")] LauncherImage? Cover);
