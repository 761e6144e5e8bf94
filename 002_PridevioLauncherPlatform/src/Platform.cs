/*
 * Declares immutable records for launcher presence, a queue summary and an install plan grouping
 * MTA requirements, packages, mirrors, totals and needed disk space; nullable members can be left
 * absent instead of defaulting.
 */
using System.Collections.Generic;
using System.IO.Compression;
using System.Net.Http.Headers;
using System.Net.Http.Json;
using System.Net.WebSockets;
using System.Security.Cryptography;
using System.Text.Json;

namespace Pridevio.Launcher.Platform;

public sealed record Presence(bool Online, PresenceChannel Channel);

public sealed record QueueSummary(bool? Enabled, int? Length);

/// <summary>
/// Product stays a raw JsonElement, so its shape is not fixed here.
/// </summary>
public sealed record InstallPlan(JsonElement? Product, string Channel, bool? Available, MtaRequirements Mta, IReadOnlyList<InstallPackage> Packages, IReadOnlyList<Mirror> Mirrors, InstallTotals Totals, long? DiskRequiredBytes);
public sealed record MtaRequirements(string Version, int? MinBuild, string PackageId);
/// <summary>
/// Each package carries its own MTA version and minimum build.
/// </summary>
public sealed record InstallPackage(string Id, string Key, string Kind, string Name, string Description, string Target, string InstallMode, string InstallerArgs, string MtaVersion, int? MinMtaBuild, bool? IsRequired, bool? DefaultSelected, bool? Shared, PackageRelease Release);
