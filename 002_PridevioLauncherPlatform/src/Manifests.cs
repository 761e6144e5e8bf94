/*
 * Records for the launcher catalog: a catalog holds products, each product holds its channels and
 * install data, and news items stay as raw JSON elements.
 */
namespace Pridevio.Launcher.Platform;
using System.Text.Json;
public sealed record Catalog(int Version,string FeaturedProductId,IReadOnlyList<Product> Products,IReadOnlyList<JsonElement> News);
public sealed record Product(string Id,string Slug,string Name,string Subtitle,string Platform,string Status,string InstallState,string ConnectionHost,int? ConnectionPort,IReadOnlyList<Channel> Channels,ProductInstall Install);
public sealed record Channel(
    string Id, string Key, string Label, string Name, int? Capacity, string Status, string Access,
    bool? QueueEnabled, bool? IsDefault, MaintenanceInfo Maintenance = null);
