/*
 * Builds one User-Agent string per process from the assembly's informational version and applies
 * it to HttpClient instances; LauncherVersion reads the version and build number once, in static
 * initializers.
 */
using System.Net.Http;
using System.Reflection;

namespace Pridevio.Launcher.Platform;

public static class LauncherUserAgent
{
    /// <summary>
    /// Built once per process from the assembly version, e.g. "PridevioLauncher/1.4.2 (Windows)".
    /// </summary>
    public static string Value{get;}="PridevioLauncher/"+LauncherVersion.Version+" (Windows)";
    public static void Configure(HttpClient client)
    {
        // Removing the header first keeps a single value; TryAddWithoutValidation skips parsing of
        // the product and comment syntax.
        client.DefaultRequestHeaders.Remove("User-Agent");
        client.DefaultRequestHeaders.TryAddWithoutValidation("User-Agent",Value);
    }
}

public static class LauncherVersion
{
    private static readonly Assembly Source=typeof(LauncherVersion).Assembly;
    /// <summary>
    /// "1.4.2+abc" yields "1.4.2"; without the attribute, "0.0.0".
    /// </summary>
    public static string Version{get;}=Source.GetCustomAttribute<AssemblyInformationalVersionAttribute>()?.InformationalVersion.Split('+')[0]??"0.0.0";
    /// <summary>
    /// A missing or non-numeric LauncherBuild gives 0.
    /// </summary>
    public static int Build{get;}=int.TryParse(Source.GetCustomAttributes<AssemblyMetadataAttribute>().FirstOrDefault(a=>a.Key=="LauncherBuild")?.Value,out var b)?b:0;
}
