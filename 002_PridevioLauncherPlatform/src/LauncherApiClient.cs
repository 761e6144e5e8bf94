/*
 * Wraps an HTTP client for the launcher backend, which answers with a JSON envelope holding
 * "success", "data" and, on failure, "code". The constructor accepts only HTTPS addresses, or
 * plain HTTP on loopback, and sets a 15-second timeout and the shared User-Agent. The endpoint
 * methods, except GetCatalogIfChangedAsync, call SendAsync, which builds the request, attaches the
 * bearer token and hands the response to ReadAsync to unwrap the envelope. When an authenticated
 * call gets 401, SendAsync calls TokenRenewer once and retries. If renewal yields no token, it
 * raises SessionExpired and throws.
 */
using System.Net;
using System.Net.Http.Headers;
using System.Net.Http.Json;
using System.Text.Json;

namespace Pridevio.Launcher.Platform;

public sealed class LauncherApiClient:IDisposable
{
    /// <summary>
    /// Used by ReadAsync when a failed response carries no "data.message" string.
    /// </summary>
    public const string DefaultErrorMessage="A solicitação não foi concluída.";
    private readonly HttpClient _client;
    /// <summary>
    /// Receives the token that was just rejected and returns a replacement; a null or blank result
    /// means the session cannot be renewed.
    /// </summary>
    public Func<string,CancellationToken,Task<string?>>? TokenRenewer{get;set;}
    /// <summary>
    /// Raised just before SendAsync throws SESSION_EXPIRED, on the same call path.
    /// </summary>
    public event Action? SessionExpired;

    /// <summary>
    /// Redirects are not followed, so a 3xx reaches ReadAsync as a non-success response instead of
    /// being re-sent elsewhere.
    /// </summary>
    public LauncherApiClient(Uri baseUri):this(baseUri,new SocketsHttpHandler{AllowAutoRedirect=false}){}

    public LauncherApiClient(Uri baseUri,HttpMessageHandler handler)
    {
        if(!baseUri.IsAbsoluteUri||(baseUri.Scheme!=Uri.UriSchemeHttps&&!baseUri.IsLoopback))
            throw new ArgumentException("A API deve usar HTTPS; HTTP é permitido apenas em testes locais.",nameof(baseUri));
        _client=new(handler){BaseAddress=baseUri,Timeout=TimeSpan.FromSeconds(15)};
        LauncherUserAgent.Configure(_client);
    }

    public Task<AuthenticationResponse> LoginAsync(string user,string password,
        CancellationToken ct=default)=>SendAsync<AuthenticationResponse>(HttpMethod.Post,"account/auth/launcher/login",new{user,password},null,ct);
    public Task<AuthenticationResponse> CompleteTwoFactorAsync(string token,string code,
        CancellationToken ct=default)=>SendAsync<AuthenticationResponse>(HttpMethod.Post,"account/auth/launcher/login/twofactors",new{token,code},null,ct);
    /// <summary>
    /// No token is passed, so a 401 here goes straight to ReadAsync and throws, without calling
    /// TokenRenewer.
    /// </summary>
    public Task<AuthenticationResponse> RefreshAsync(string refreshToken,
        CancellationToken ct=default)=>SendAsync<AuthenticationResponse>(HttpMethod.Post,"account/auth/token",new{refreshToken},null,ct);
    public Task<JsonElement> GetProfileAsync(string accessToken,CancellationToken ct=default)=>SendAsync<JsonElement>(HttpMethod.Get,"account/profile/me",null,accessToken,ct);
    public Task<JsonElement> GetCharactersAsync(string accessToken,CancellationToken ct=default)=>SendAsync<JsonElement>(HttpMethod.Get,"account/profile/characters",null,accessToken,ct);
    public Task<Catalog> GetCatalogAsync(CancellationToken ct=default)=>SendAsync<Catalog>(HttpMethod.Get,"launcher/catalog",null,null,ct);

    /// <summary>
    /// Conditional GET that returns the catalog (null when unchanged), the tag to store for the
    /// next call, and whether the server answered 304.
    /// </summary>
    public async Task<CatalogResult> GetCatalogIfChangedAsync(string? etag,CancellationToken ct=default)
    {
        using var request=new HttpRequestMessage(HttpMethod.Get,"launcher/catalog");
        // EntityTagHeaderValue.Parse throws FormatException unless the tag is in quoted form, such
        // as "\"abc\"" rather than "abc".
        if(!string.IsNullOrWhiteSpace(etag))request.Headers.IfNoneMatch.Add(EntityTagHeaderValue.Parse(etag));
        using var response=await _client.SendAsync(request,HttpCompletionOption.ResponseHeadersRead,ct);
        // If the server omits ETag, the caller's previous tag is kept.
        var newTag=response.Headers.ETag?.ToString()??etag;
        // The 304 response is returned before any body is read, since it has none to parse.
        if(response.StatusCode==HttpStatusCode.NotModified)return new(null,newTag,true);
        await using var stream=await response.Content.ReadAsStreamAsync(ct);
        using var doc=await JsonDocument.ParseAsync(stream,cancellationToken:ct);
        var root=doc.RootElement;
        if(!response.IsSuccessStatusCode||!root.TryGetProperty("success",out var ok)||ok.ValueKind!=JsonValueKind.True||!root.TryGetProperty("data",out var data))
        {
            var code=root.TryGetProperty("code",out var c)?c.GetString():null;
            throw new LauncherApiException(code??"REQUEST_FAILED","Não foi possível atualizar o catálogo.",response.StatusCode);
        }
        return new(data.Deserialize<Catalog>(JsonOptions)??throw new InvalidDataException("Catálogo inválido."),newTag,false);
    }

    public Task<ServerStatus> GetStatusAsync(CancellationToken ct=default)=>SendAsync<ServerStatus>(HttpMethod.Get,"launcher/status",null,null,ct);
    /// <summary>
    /// Segment escapes each value, so "a b/c" becomes "a%20b%2Fc" and cannot add path segments or
    /// query parameters.
    /// </summary>
    public Task<InstallPlan> GetInstallPlanAsync(string productId,string channel="STABLE",CancellationToken ct=default)
        =>SendAsync<InstallPlan>(HttpMethod.Get,$"launcher/products/{Segment(productId)}/install?channel={Segment(channel)}",null,null,ct);
    public Task<JsonElement> GetReleaseDiffAsync(string releaseId,string? from=null,CancellationToken ct=default)
        =>SendAsync<JsonElement>(HttpMethod.Get,$"launcher/releases/{Segment(releaseId)}/diff"+(from is null?"":$"?from={Segment(from)}"),null,null,ct);
    public Task<LauncherUpdate> GetUpdateAsync(string version,int build,string channel,CancellationToken ct=default)
        =>SendAsync<LauncherUpdate>(HttpMethod.Get,$"launcher/update?version={Segment(version)}&build={build}&channel={Segment(channel)}",null,null,ct);

    public Task<QueueResult> JoinQueueAsync(string channelId,string accessToken,
        CancellationToken ct=default)=>SendAsync<QueueResult>(HttpMethod.Post,"launcher/queue/join",new{channelId},accessToken,ct);
    public Task<QueueResult> GetQueueAsync(string channelId,string accessToken,
        CancellationToken ct=default)=>SendAsync<QueueResult>(HttpMethod.Get,$"launcher/queue/{Segment(channelId)}",null,accessToken,ct);
    public Task<JsonElement> LeaveQueueAsync(string channelId,string accessToken,
        CancellationToken ct=default)=>SendAsync<JsonElement>(HttpMethod.Delete,$"launcher/queue/{Segment(channelId)}",null,accessToken,ct);
    public Task<Presence> GetPresenceAsync(string accessToken,CancellationToken ct=default)=>SendAsync<Presence>(HttpMethod.Get,"launcher/me/presence",null,accessToken,ct);
    public Task<JsonElement> GetSettingsAsync(string accessToken,CancellationToken ct=default)=>SendAsync<JsonElement>(HttpMethod.Get,"launcher/me/settings",null,accessToken,ct);
    public Task<JsonElement> UpdateSettingsAsync(object settings,string accessToken,CancellationToken ct=default)=>SendAsync<JsonElement>(HttpMethod.Put,"launcher/me/settings",new{settings},accessToken,ct);

    public Task<JsonElement> SendTelemetryAsync(InstallTelemetry telemetry,string? accessToken=null,CancellationToken ct=default)
    {
        // The report is checked locally before sending: InstallId must parse as a Guid, and Stage,
        // Outcome and ErrorCode must match fixed sets.
        var validStage=Guid.TryParse(telemetry.InstallId,out _)&&
                       telemetry.Stage is "disk-check" or "download" or "verify" or "launch" or
                           "repair" or "extract" or "mta-installer" or "self-update";
        var validOutcome=telemetry.Outcome is "SUCCESS" or "FAILURE" or "CANCELLED";
        // ErrorCode may be at most 100 ASCII letters, digits, '-', '.', ':' or '_'; "E_DISK:full"
        // passes and "disk full" fails on the space.
        var validCode=telemetry.ErrorCode is null||(telemetry.ErrorCode.Length<=100&&telemetry.ErrorCode.All(c=>char.IsAsciiLetterOrDigit(c)||c is '-' or '.' or ':' or '_'));
        // The "is <0" patterns reject only negative values, so zero passes.
        if(!validStage||!validOutcome||telemetry.Bytes is<0||telemetry.DurationMs is<0||!validCode)
            throw new ArgumentException("Relatório de instalação inválido.",nameof(telemetry));
        // The record copy clears Message in what is sent, leaving the caller's telemetry object
        // unchanged.
        return SendAsync<JsonElement>(HttpMethod.Post,"launcher/telemetry/install",telemetry with{Message=null},accessToken,ct);
    }
    public void Dispose()=>_client.Dispose();
    /// <summary>
    /// A null value throws ArgumentNullException before any request is built.
    /// </summary>
    private static string Segment(string value)=>Uri.EscapeDataString(value??throw new ArgumentNullException(nameof(value)));

    private async Task<T> SendAsync<T>(HttpMethod method,string path,object? body,string? token,CancellationToken ct)
    {
        // Limits each call to one renewal attempt, so a second 401 with the new token is handed to
        // ReadAsync and thrown.
        var renewed=false;
        while(true)
        {
            // A fresh request is built on each pass because HttpClient refuses to send the same
            // HttpRequestMessage twice; the body is re-serialized for the same reason.
            using var request=new HttpRequestMessage(method,path);
            if(body!=null)request.Content=JsonContent.Create(body,options:JsonOptions);
            if(!string.IsNullOrWhiteSpace(token))request.Headers.Authorization=new("Bearer",token);
            using var response=await _client.SendAsync(request,HttpCompletionOption.ResponseHeadersRead,ct);
            // A retry happens only if a token was sent, a renewer is set and no renewal has
            // happened yet; otherwise the 401 body is read as a normal failure.
            if(response.StatusCode==HttpStatusCode.Unauthorized&&!renewed&&!string.IsNullOrWhiteSpace(token)&&TokenRenewer is not null)
            {
                renewed=true;
                var renewedToken=await TokenRenewer(token,ct);
                if(string.IsNullOrWhiteSpace(renewedToken))
                {
                    SessionExpired?.Invoke();
                    throw new LauncherApiException("SESSION_EXPIRED","Sua sessão expirou. Entre novamente.",HttpStatusCode.Unauthorized);
                }
                token=renewedToken;
                continue;
            }
            return await ReadAsync<T>(response,ct);
        }
    }

    /// <summary>
    /// Web defaults give camelCase names and case-insensitive matching, so a property InstallId is
    /// sent as "installId".
    /// </summary>
    private static readonly JsonSerializerOptions JsonOptions=new(JsonSerializerDefaults.Web);

    /// <summary>
    /// Unwraps the envelope, turning a non-2xx status or a "success" that is not JSON true into a
    /// LauncherApiException carrying "code" and "data.message".
    /// </summary>
    private static async Task<T> ReadAsync<T>(HttpResponseMessage response,CancellationToken ct)
    {
        await using var stream=await response.Content.ReadAsStreamAsync(ct);
        // A body that is not JSON makes ParseAsync throw JsonException instead of
        // LauncherApiException.
        using var doc=await JsonDocument.ParseAsync(stream,cancellationToken:ct);
        var root=doc.RootElement;
        var success=root.TryGetProperty("success",out var ok)&&ok.ValueKind==JsonValueKind.True;
        // If "data" is missing, it stays default with ValueKind Undefined, which the checks below
        // treat like null.
        root.TryGetProperty("data",out var data);
        if(!response.IsSuccessStatusCode||!success)
        {
            var code=root.TryGetProperty("code",out var c)?c.GetString():null;
            var message=data.ValueKind==JsonValueKind.Object&&data.TryGetProperty("message",out var m)?m.GetString():null;
            throw new LauncherApiException(code??"REQUEST_FAILED",message??DefaultErrorMessage,response.StatusCode);
        }
        // Calls typed as JsonElement, such as LeaveQueueAsync, accept an empty or null "data" and
        // get an empty object; any other type needs a payload.
        if(data.ValueKind is JsonValueKind.Undefined or JsonValueKind.Null)
        {
            if(typeof(T)==typeof(JsonElement))return (T)(object)JsonSerializer.SerializeToElement(new{});
            throw new LauncherApiException("INVALID_RESPONSE","A API retornou uma resposta incompleta.",response.StatusCode);
        }
        return data.Deserialize<T>(JsonOptions)??throw new LauncherApiException("INVALID_RESPONSE","A API retornou uma resposta incompleta.",response.StatusCode);
    }
}

/// <summary>
/// Code holds the server's "code" value or a local one: REQUEST_FAILED, SESSION_EXPIRED or
/// INVALID_RESPONSE.
/// </summary>
public sealed class LauncherApiException(string code,string message,HttpStatusCode statusCode):Exception(message)
{
    public string Code{get;}=code;
    public HttpStatusCode StatusCode{get;}=statusCode;
}
