/*
 * Builds the launcher's settings from a JSON policy embedded in the assembly as a manifest
 * resource. Load reads an environment variable, defaulting to "Production", and uses it only to
 * fill the Environment field. It then hands that value to LoadProductionPolicy, which takes the
 * API address and a list of trusted hosts from the resource. The address is accepted only if it is
 * absolute, uses HTTPS and has a host in that list. A missing resource, an empty policy or a
 * rejected address raises LauncherConfigurationException, and the result is always marked as
 * production.
 */
using System.Reflection;
using System.Text.Json;

namespace Pridevio.Launcher.Configuration;

public static class LauncherConfigurationLoader
{
    private const string DevelopmentEnvironment = "Development";

    public static LauncherConfiguration Load()
    {
        // An unset variable falls back to "Production". Any value that is set, whatever it says,
        // only becomes the Environment label; the endpoint always comes from the embedded policy.
        var environment = global::System.Environment.GetEnvironmentVariable("PRIDEVIO_LAUNCHER_ENVIRONMENT") ?? "Production";
        return LoadProductionPolicy(environment);
    }

    private static LauncherConfiguration LoadDevelopment()
    {
        var settings = ReadSettings("appsettings.json");
        Overlay(settings, ReadSettings("appsettings.Development.json"));

        OverlayEnvironment(settings);

        var apiUrl = GetRequiredString(settings, "Api", "BaseUrl");
        var apiUri = ValidateDevelopmentUri(apiUrl);

        return new LauncherConfiguration(
            DevelopmentEnvironment,
            apiUri,
            GetOptionalString(settings, "Launcher", "VersionLabel") ?? "development",
            false,
            GetOptionalString(settings, "Mta", "ExecutablePath"));
    }

    private static LauncherConfiguration LoadProductionPolicy(string environment)
    {
        // The stream is null when no resource with this exact name was embedded at build time,
        // which is handled just below. The using declaration disposes the stream when the method
        // returns.
        using var stream = Assembly.GetExecutingAssembly().GetManifestResourceStream("Pridevio.Launcher.ProductionEndpointPolicy.json");

        if (stream is null)
        {
            throw new LauncherConfigurationException("A política de produção não foi incorporada à build.");
        }

        // Malformed JSON makes Parse throw its own JsonException, not
        // LauncherConfigurationException. All values are read into locals before the document is
        // disposed at the end of the method.
        using var document = JsonDocument.Parse(stream);
        var root = document.RootElement;
        // A missing property gives null. A JSON null also gives null, while a number or other
        // non-string value makes GetString throw.
        var apiBaseUrl = root.TryGetProperty("apiBaseUrl", out var endpoint) ? endpoint.GetString() : null;
        // If the property is absent or not an array, the set is empty. Null or blank entries are
        // dropped. The case-insensitive set merges entries that differ only in case, so ["HOST",
        // "host", ""] leaves one host.
        var trustedHosts = root.TryGetProperty("trustedHosts", out var hosts) && hosts.ValueKind == JsonValueKind.Array
            ? hosts.EnumerateArray().Select(item => item.GetString()).Where(item => !string.IsNullOrWhiteSpace(item)).Cast<string>().ToHashSet(StringComparer.OrdinalIgnoreCase)
            : [];

        // Both parts are required. An endpoint with no trusted hosts fails here, before the host
        // check below.
        if (string.IsNullOrWhiteSpace(apiBaseUrl) || trustedHosts.Count == 0)
        {
            throw new LauncherConfigurationException("Esta build não possui uma política de produção assinável configurada.");
        }

        if (!Uri.TryCreate(apiBaseUrl, UriKind.Absolute, out var apiUri) || apiUri.Scheme != Uri.UriSchemeHttps || !trustedHosts.Contains(apiUri.Host))
        {
            throw new LauncherConfigurationException("A política de produção contém um endpoint não confiável.");
        }

        // The version label is fixed and IsProduction is true. No preferred MTA path is passed, so
        // it keeps its null default.
        return new LauncherConfiguration(
            environment,
            apiUri,
            "production",
            true);
    }

    private static Uri ValidateDevelopmentUri(string value)
    {
        if (!Uri.TryCreate(value, UriKind.Absolute, out var uri) || uri.Scheme != Uri.UriSchemeHttp && uri.Scheme != Uri.UriSchemeHttps)
        {
            throw new LauncherConfigurationException("A URL da API de desenvolvimento é inválida.");
        }

        return uri;
    }

    private static Dictionary<string, Dictionary<string, string>> ReadSettings(string name)
    {
        var path = Path.Combine(AppContext.BaseDirectory, name);

        if (!File.Exists(path))
        {
            return new Dictionary<string, Dictionary<string, string>>(StringComparer.OrdinalIgnoreCase);
        }

        using var document = JsonDocument.Parse(File.ReadAllText(path));
        var result = new Dictionary<string, Dictionary<string, string>>(StringComparer.OrdinalIgnoreCase);

        foreach (var section in document.RootElement.EnumerateObject())
        {
            if (section.Value.ValueKind == JsonValueKind.Object)
            {
                result[section.Name] = section.Value
                    .EnumerateObject()
                    .Where(property => property.Value.ValueKind == JsonValueKind.String)
                    .ToDictionary(property => property.Name, property => property.Value.GetString() ?? string.Empty, StringComparer.OrdinalIgnoreCase);
            }
        }

        return result;
    }

    private static void Overlay(Dictionary<string, Dictionary<string, string>> target, Dictionary<string, Dictionary<string, string>> source)
    {
        foreach (var (section, values) in source)
        {
            if (!target.TryGetValue(section, out var destination))
            {
                target[section] = destination = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            }

            foreach (var (key, value) in values)
            {
                destination[key] = value;
            }
        }
    }

    private static void OverlayEnvironment(Dictionary<string, Dictionary<string, string>> settings)
    {
        SetIfPresent(settings, "Api", "BaseUrl", "PRIDEVIO_LAUNCHER_API_BASE_URL");
    }

    private static void SetIfPresent(Dictionary<string, Dictionary<string, string>> settings, string section, string key, string environmentVariable)
    {
        var value = global::System.Environment.GetEnvironmentVariable(environmentVariable);

        if (string.IsNullOrWhiteSpace(value))
        {
            return;
        }

        if (!settings.TryGetValue(section, out var values))
        {
            settings[section] = values = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        }

        values[key] = value;
    }

    private static string GetRequiredString(Dictionary<string, Dictionary<string, string>> settings, string section, string key)
    {
        return GetOptionalString(settings, section, key)
            ?? throw new LauncherConfigurationException($"A configuração {section}:{key} é obrigatória.");
    }

    private static string? GetOptionalString(Dictionary<string, Dictionary<string, string>> settings, string section, string key)
    {
        return settings.TryGetValue(section, out var values) && values.TryGetValue(key, out var value)
            ? value
            : null;
    }
}

/// <summary>
/// A primary constructor passes the message straight to Exception. It carries no inner exception.
/// </summary>
public sealed class LauncherConfigurationException(string message) : Exception(message);
