/*
 * Immutable mirror entry: Id, Name and BaseUrl are required, while Region, Priority and Weight may
 * be null.
 */
namespace Pridevio.Launcher.Platform;

public sealed record Mirror(
    string Id,
    string Name,
    string BaseUrl,
    string? Region,
    int? Priority,
    int? Weight);
