using System.Net;
using System.Net.Http.Headers;
using System.Text;
using System.Text.Json;
using Pridevio.Launcher.Configuration;
using Pridevio.Launcher.Contracts;
using Pridevio.Launcher.Platform;

namespace Pridevio.Launcher.Infrastructure;

/// <summary>Typed client for the Pridevio account and catalog API endpoints.</summary>
public sealed class PridevioApiClient
{
    /// <summary>
    /// Web defaults give camelCase names and case-insensitive reads, matching the lowercase
    /// envelope fields.
    /// </summary>
    private static readonly JsonSerializerOptions JsonOptions = new(JsonSerializerDefaults.Web);
    private readonly HttpClient _httpClient;

    /// <summary>Initializes the client with the launcher configuration and an optional test handler.</summary>
    public PridevioApiClient(LauncherConfiguration configuration, HttpMessageHandler? handler = null)
    {
        // Without a handler, redirects are not followed, so a 3xx surfaces as a failed request
        // instead of resending the body or bearer header elsewhere.
        _httpClient = handler is null
            ? new HttpClient(new HttpClientHandler { AllowAutoRedirect = false })
            : new HttpClient(handler, false);
        _httpClient.BaseAddress = configuration.ApiBaseUri;
        // A timeout surfaces as a cancellation exception, not as PridevioApiException.
        _httpClient.Timeout = TimeSpan.FromSeconds(15);
        LauncherUserAgent.Configure(_httpClient);
    }

    /// <summary>Authenticates a launcher user with username or E-mail and password.</summary>
    public Task<LoginPayload> LoginAsync(string user, string password, CancellationToken cancellationToken) =>
        SendAsync<LoginPayload>(HttpMethod.Post, "/account/auth/launcher/login", new { user, password }, null, cancellationToken);

    /// <summary>Completes an email two-step login using the temporary token from the password step.</summary>
    public Task<LoginPayload> LoginTwoFactorAsync(string temporaryToken, string code, CancellationToken cancellationToken) =>
        SendAsync<LoginPayload>(HttpMethod.Post, "/account/auth/launcher/login/twofactors", new { token = temporaryToken, code }, null, cancellationToken);

    /// <summary>Rotates an access/refresh token pair.</summary>
    public Task<LoginPayload> RefreshAsync(string refreshToken, CancellationToken cancellationToken) =>
        SendAsync<LoginPayload>(HttpMethod.Post, "/account/auth/token", new { refreshToken }, null, cancellationToken);

    /// <summary>Reads the authenticated account profile.</summary>
    public Task<AccountProfile> GetProfileAsync(string accessToken, CancellationToken cancellationToken) =>
        SendAsync<AccountProfile>(HttpMethod.Get, "/account/profile/me", null, accessToken, cancellationToken);

    /// <summary>Reads authenticated character summaries.</summary>
    public async Task<IReadOnlyList<CharacterProfile>> GetCharactersAsync(string accessToken, CancellationToken cancellationToken)
    {
        var result = await SendAsync<CharacterList>(HttpMethod.Get, "/account/profile/characters", null, accessToken, cancellationToken).ConfigureAwait(false);
        // Only the Characters list is returned; the rest of the wrapper is dropped.
        return result.Characters;
    }

    /// <summary>Reads the public launcher catalog.</summary>
    public Task<LauncherCatalog> GetLauncherCatalogAsync(CancellationToken cancellationToken) =>
        SendAsync<LauncherCatalog>(HttpMethod.Get, "/launcher/catalog", null, null, cancellationToken);

    private async Task<T> SendAsync<T>(HttpMethod method, string path, object? body, string? accessToken, CancellationToken cancellationToken)
    {
        using var request = new HttpRequestMessage(method, path);
        // Bodies are serialized with the same Web options, so the anonymous property names go out
        // as camelCase.
        if (body is not null) request.Content = new StringContent(JsonSerializer.Serialize(body, JsonOptions), Encoding.UTF8, "application/json");
        // Public endpoints pass a null token and are sent without an Authorization header.
        if (!string.IsNullOrWhiteSpace(accessToken)) request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", accessToken);

        using var response = await _httpClient.SendAsync(request, cancellationToken).ConfigureAwait(false);
        // The body is read even on error statuses, because error details arrive inside the same
        // envelope.
        var raw = await response.Content.ReadAsStringAsync(cancellationToken).ConfigureAwait(false);
        // A non-JSON body such as an HTML error page throws JsonException here, not
        // PridevioApiException.
        var envelope = JsonSerializer.Deserialize<ApiEnvelope<T>>(raw, JsonOptions);
        if (envelope is null) throw new PridevioApiException("INVALID_RESPONSE", "A API retornou uma resposta inválida.", response.StatusCode);
        // A 2xx is not enough: the envelope must also report success and carry data.
        if (!response.IsSuccessStatusCode || !envelope.Success || envelope.Data is null)
        {
            throw new PridevioApiException(envelope.Code ?? "REQUEST_FAILED", ReadMessage(raw) ?? "A solicitação não foi concluída.", response.StatusCode);
        }
        return envelope.Data;
    }

    /// <summary>
    /// Re-parses the raw body because the error message sits under data.message, which the typed
    /// Data of T cannot hold.
    /// </summary>
    private static string? ReadMessage(string raw)
    {
        try
        {
            using var document = JsonDocument.Parse(raw);
            return document.RootElement.TryGetProperty("data", out var data) && data.ValueKind == JsonValueKind.Object && data.TryGetProperty("message", out var message)
                ? message.GetString() : null;
        }
        catch (JsonException) { return null; }
    }
}

/// <summary>Typed exception exposing the API error code for UI translation.</summary>
public sealed class PridevioApiException : Exception
{
    /// <summary>Initializes the exception.</summary>
    public PridevioApiException(string code, string message, HttpStatusCode statusCode) : base(message)
    {
        Code = code; StatusCode = statusCode;
    }

    /// <summary>Stable backend error code.</summary>
    public string Code { get; }

    /// <summary>HTTP status returned by the backend.</summary>
    public HttpStatusCode StatusCode { get; }
}
