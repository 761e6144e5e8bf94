/*
 * Holds three nullable size totals in an immutable record; two instances are equal when all three
 * values match.
 */
namespace Pridevio.Launcher.Platform;

public sealed record InstallTotals(
    long? RequiredBytes,
    long? RequiredDownloadBytes,
    long? OptionalBytes);
