/*
 * Helpers shared by the tests: an HTTP handler that answers from a delegate and records each
 * request and body, an in-memory refresh-token store, a self-deleting temporary folder, fixed
 * configuration and a SHA-256 helper. Tests pass StubHandler to HttpClient or the API client and
 * read Requests and Bodies afterwards.
 */
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using Pridevio.Launcher.Configuration;
using Pridevio.Launcher.Infrastructure;

namespace Pridevio.Launcher.Tests;

/// <summary>Answers requests from a test's own function and records them; nothing leaves the process.</summary>
internal sealed class StubHandler(Func<HttpRequestMessage, HttpResponseMessage> answer) : HttpMessageHandler
{
    public List<HttpRequestMessage> Requests { get; } = [];
    public List<string?> Bodies { get; } = [];

    protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
    {
        Requests.Add(request);
        // A request without content records null, so Bodies stays index-aligned with Requests.
        Bodies.Add(request.Content is null ? null : await request.Content.ReadAsStringAsync(cancellationToken));
        return answer(request);
    }

    /// <summary>
    /// Serializes data inside an envelope of success flag, numeric status, optional code and the
    /// payload, with the HTTP status matching the numeric one by default.
    /// </summary>
    public static HttpResponseMessage Json(object? data, HttpStatusCode status = HttpStatusCode.OK, bool success = true, string? code = null) =>
        new(status) { Content = new StringContent(JsonSerializer.Serialize(new { success, status = (int)status, code, data }), Encoding.UTF8, "application/json") };

    public static HttpResponseMessage Bytes(byte[] bytes, HttpStatusCode status = HttpStatusCode.OK) =>
        new(status) { Content = new ByteArrayContent(bytes) };
}

/// <summary>An in-memory session store; the DPAPI store only runs on Windows.</summary>
internal sealed class MemorySessionStore(string? token = null) : ISecureSessionStore
{
    public string? Token { get; private set; } = token;
    public Task<string?> ReadRefreshTokenAsync(CancellationToken cancellationToken) => Task.FromResult(Token);
    public Task SaveRefreshTokenAsync(string refreshToken, CancellationToken cancellationToken) { Token = refreshToken; return Task.CompletedTask; }
    public Task ClearAsync(CancellationToken cancellationToken) { Token = null; return Task.CompletedTask; }
}

/// <summary>A temporary folder removed when the test ends.</summary>
internal sealed class TempFolder : IDisposable
{
    /// <summary>
    /// Each instance gets its own new folder under the system temp directory.
    /// </summary>
    public string Path { get; } = Directory.CreateTempSubdirectory("pridevio-tests-").FullName;
    public string Sub(params string[] parts) => System.IO.Path.Combine([Path, .. parts]);
    /// <summary>
    /// A failed delete leaves the folder behind instead of failing the test.
    /// </summary>
    public void Dispose() { try { Directory.Delete(Path, true); } catch (IOException) { } }
}

internal static class TestData
{
    public static LauncherConfiguration Configuration { get; } = new("Test", new Uri("https://api.test/"), "test", false);

    /// <summary>
    /// Lowercase hex; the manifest test uppercases it to show the comparison ignores case.
    /// </summary>
    public static string Sha(byte[] bytes) => Convert.ToHexString(SHA256.HashData(bytes)).ToLowerInvariant();
}
