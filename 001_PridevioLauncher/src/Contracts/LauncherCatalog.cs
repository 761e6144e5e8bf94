/*
 * Catalog payload that System.Text.Json maps from the camel-case keys "version",
 * "featuredProductId", "products" and "news" onto read-only properties.
 */
using System.Text.Json.Serialization;

namespace Pridevio.Launcher.Contracts;

public sealed record LauncherCatalog(
    [property: JsonPropertyName("version")] int Version,
    [property: JsonPropertyName("featuredProductId")] string FeaturedProductId,
    [property: JsonPropertyName("products")] IReadOnlyList<LauncherProduct> Products,
    [property: JsonPropertyName("news")] IReadOnlyList<LauncherNews> News);
