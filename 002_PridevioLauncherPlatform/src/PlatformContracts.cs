/*
 * Immutable records holding a queue status and a launcher update check: a QueueResult may carry a
 * ticket and a connection, and a LauncherUpdate may carry a release, which may carry a file.
 */
namespace Pridevio.Launcher.Platform;

public sealed record QueueResult(
    string? ChannelId,
    string? State,
    int? Position,
    int? Length,
    int? EstimatedWaitSeconds,
    int? PollAfterMs,
    QueueTicket? Ticket,
    QueueConnection? Connect);

public sealed record QueueTicket(string? Id, DateTimeOffset? ExpiresAt);

public sealed record QueueConnection(string? Host, int? Port, string? Uri);

/// <summary>
/// CurrentVersion is the only non-nullable member in these records, so readers must null-check
/// every other value.
/// </summary>
public sealed record LauncherUpdate(
    string CurrentVersion,
    bool? UpdateAvailable,
    bool? Mandatory,
    string? MinSupportedVersion,
    UpdateRelease? Latest);

public sealed record UpdateRelease(
    string? Version,
    int? Build,
    string? Channel,
    bool? IsMandatory,
    string? Notes,
    DateTimeOffset? PublishedAt,
    UpdateFile? File);

public sealed record UpdateFile(string? Name, string? Kind, string? Url, string? Sha256, long? Size);
