namespace Pridevio.Launcher.Platform;

/// <summary>
/// CE-2.1 (D-424): one catalog entry from `GET /api/v1/launcher` `productInstall[]`
/// — the per-product install metadata the launcher's Download/Update chip offers the
/// player. Presentation-clean: the host never assigns or counts MTA resources
/// (D-402/D-406), so `MtaVersion` is a human string and `MinMtaBuild` only the
/// player's own acknowledgement (D-424 #2) — never a count.
/// </summary>
/// <remarks>
/// Every field is nullable + defaulted so an older/trimmed catalog still
/// parses; the renderer disables a product with no <see cref="Available"/>
/// bundle. Mirrors pridevio-web's <c>ProductInstall</c> (the same keys, the same
/// "only shown for products with available != false" contract).
/// </remarks>
public sealed record ProductInstall(bool? Available, string? Version, string? Title, string? ReleaseId, long? RequiredBytes, string? MtaVersion, int? MinMtaBuild);
