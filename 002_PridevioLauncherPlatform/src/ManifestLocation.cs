/*
 * Pairs a package manifest with a root path string.
 */
namespace Pridevio.Launcher.Platform;

public sealed record ManifestLocation(string Root,PackageManifest Manifest);
