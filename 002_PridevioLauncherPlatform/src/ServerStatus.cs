namespace Pridevio.Launcher.Platform;

/// <summary>
/// CE-2.2 (D-413/D-414/D-350): one read of the public status document the
/// launcher polls (`ce/006-rules-and-status-external-contract.md` §3.3/§3.6 —
/// `{schemaVersion, updatedAt, publicOnline, products[]}`).
/// </summary>
/// <remarks>
/// Presence (`publicOnline`, products) is the whole network (D-354); a Law-10
/// player metric only matters for `24-48hotdm`, and that number is NEVER used as
/// "everyone online" (D-350) — the renderer shows per-product/per-channel
/// presence, nothing else. Every field is nullable: a hand-rolled/empty body
/// still parses and the renderer shows placeholders. A product that reports no
/// players (`online/capacity` null, or `channels` empty) is suppressed entirely
/// (D-413) — handled in the renderer/projection, not here.
/// </remarks>
public sealed record ServerStatus(System.DateTimeOffset? UpdatedAt, int? Online, System.Collections.Generic.IReadOnlyList<ProductStatus>? Products);

/// <summary>One product block of the status document — the backed-resource list
/// <c>products[]</c> (D-029), or a design-intent ("planned/aspirational")
/// card, carrying its channels.</summary>
public sealed record ProductStatus(string? Id, int? Online, int? Capacity, System.Collections.Generic.IReadOnlyList<ChannelStatus>? Channels);

/// <summary>
/// One channel of a product: which one (<see cref="Key"/>), its live presence,
/// and — for a public play channel — its honest state and queue. A resource's
/// channels are its true channels (D-425): a backed resource renders them from
/// the live status document, absent ones honestly since nothing is connected
/// (no channel is invented for it); an aspirational card carries its declared
/// rooms. Presentation-clean (D-406): no MTA resource count/name is ever here.
/// </summary>
public sealed record ChannelStatus(string? Id, string? Key, int? Online, int? Capacity, string? State, QueueSummary? Queue, MaintenanceInfo? Maintenance = null);

/// <summary>A channel's maintenance notice — set only while its queue truce or a
/// countdown is active. <see cref="Until"/> is null when no end time is declared.</summary>
public sealed record MaintenanceInfo(string? Message, System.DateTimeOffset? Until);

/// <summary>CE-2.1 (D-424): a presence page's channel — one of a product's joinable
/// channels, each its own internal room. <see cref="Key"/> is the product-contract
/// identifier (CE-7.3) that live status/queue <see cref="ChannelStatus"/> blocks
/// carry, so the renderer keys online counts/queue counts to the right row instead
/// of guessing. <see cref="Label"/> is presentation-clean (no MTA resource count/name).
/// <see cref="Name"/> is the MTA server's own channel name and is the ONLY join key
/// (D-427) — it is what the join chain forwards to the bridge, never <see cref="Key"/>.</summary>
public sealed record PresenceChannel(string? Id, string? ProductId, string? Key, string? Label, string? Name);
