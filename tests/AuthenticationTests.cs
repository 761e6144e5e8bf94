/*
 * Runs the sign-in flow against an in-memory HTTP stub: login with and without an email code,
 * restoring, rotating and forgetting a stored refresh token, and the renewal path where a request
 * rejected with 401 is retried with a renewed access token. Each test builds its own stub and
 * in-memory session store, then asserts on the resulting session, the stored token and the request
 * bodies or counts the stub recorded.
 */
using System.Net;
using Pridevio.Launcher.Contracts;
using Pridevio.Launcher.Features.Authentication;
using Pridevio.Launcher.Infrastructure;
using Pridevio.Launcher.Platform;

namespace Pridevio.Launcher.Tests;

public sealed class AuthenticationTests
{
    /// <summary>
    /// The overrides callback sees the request path and bearer token, and its response wins
    /// whenever it is not null; otherwise the two profile endpoints answer only for "access-1" or
    /// "access-2", and every other request gets a 401 with code UNAUTHORIZED, so with no overrides
    /// every login or refresh call fails.
    /// </summary>
    private static StubHandler Api(Func<string, string?, HttpResponseMessage?>? overrides = null) => new(request =>
    {
        var path = request.RequestUri!.AbsolutePath;
        var bearer = request.Headers.Authorization?.Parameter;
        return overrides?.Invoke(path, bearer) ?? path switch
        {
            "/account/profile/me" when bearer is "access-1" or "access-2" => StubHandler.Json(new { username = "Joao", email = "joao@example.com", avatar = "a1" }),
            "/account/profile/characters" when bearer is "access-1" or "access-2" => StubHandler.Json(new { characters = new[] { new { id = "c1", name = "Joao Silva" } } }),
            _ => StubHandler.Json(new { message = "Não autorizado." }, HttpStatusCode.Unauthorized, false, "UNAUTHORIZED"),
        };
    });

    [Fact]
    public async Task SignInWithoutCodeLoadsTheAccountAndRemembersTheSession()
    {
        // Only the login endpoint is overridden; the profile and character calls that follow fall
        // through to the defaults, which accept the "access-1" token it returns.
        var handler = Api((path, _) => path == "/account/auth/launcher/login"
            ? StubHandler.Json(new { token = "access-1", refreshToken = "refresh-1", twoFactorRequired = false }) : null);
        var store = new MemorySessionStore();
        var workflow = new AuthenticationWorkflow(new PridevioApiClient(TestData.Configuration, handler), store);

        var payload = await workflow.StartLoginAsync("joao", "senha", default);
        var session = await workflow.EstablishSessionAsync(payload, rememberSession: true, default);

        Assert.False(payload.TwoFactorRequired);
        Assert.Equal("Joao", session.Account.Username);
        Assert.Equal("Joao Silva", Assert.Single(session.Characters).Name);
        Assert.Equal("refresh-1", store.Token);
        // Bodies[0] is the login request, so this checks that the username is posted under the
        // JSON key "user".
        Assert.Contains("\"user\":\"joao\"", handler.Bodies[0]);
    }

    [Fact]
    public async Task SignInWithEmailCodeCompletesThroughTheTemporaryTokenAndForgetsWhenAsked()
    {
        var handler = Api((path, _) => path switch
        {
            "/account/auth/launcher/login" => StubHandler.Json(new { token = "temporary", twoFactorRequired = true }),
            "/account/auth/launcher/login/twofactors" => StubHandler.Json(new { token = "access-1", refreshToken = "refresh-1", twoFactorRequired = false }),
            _ => null,
        });
        // The store starts with an old token, so the final null check shows that rememberSession:
        // false clears it, not just that nothing was saved.
        var store = new MemorySessionStore("old-refresh");
        var workflow = new AuthenticationWorkflow(new PridevioApiClient(TestData.Configuration, handler), store);

        var first = await workflow.StartLoginAsync("joao", "senha", default);
        Assert.True(first.TwoFactorRequired);
        var tokens = await workflow.CompleteTwoFactorAsync(first.Token, "123456", default);
        var session = await workflow.EstablishSessionAsync(tokens, rememberSession: false, default);

        Assert.Equal("access-1", session.AccessToken);
        // Bodies[1] is the code submission, which must carry the temporary token from the first
        // step.
        Assert.Contains("\"token\":\"temporary\"", handler.Bodies[1]);
        Assert.Contains("\"code\":\"123456\"", handler.Bodies[1]);
        Assert.Null(store.Token);
    }

    [Fact]
    public async Task WrongPasswordSurfacesTheServerMessage()
    {
        var workflow = new AuthenticationWorkflow(new PridevioApiClient(TestData.Configuration, Api()), new MemorySessionStore());

        // With no overrides the login call gets the default 401, whose message and code the
        // exception must carry unchanged.
        var error = await Assert.ThrowsAsync<PridevioApiException>(() => workflow.StartLoginAsync("joao", "errada", default));

        Assert.Equal("UNAUTHORIZED", error.Code);
        Assert.Equal("Não autorizado.", error.Message);
    }

    [Fact]
    public async Task RestoreKeepsTheRotatedRefreshToken()
    {
        var handler = Api((path, _) => path == "/account/auth/token"
            ? StubHandler.Json(new { token = "access-2", refreshToken = "refresh-2", twoFactorRequired = false }) : null);
        var store = new MemorySessionStore("refresh-1");

        // The stored "refresh-1" goes to the token endpoint, and the rotated "refresh-2" it
        // returns must replace it in both the session and the store.
        var (outcome, session) = await new AuthenticationWorkflow(new PridevioApiClient(TestData.Configuration, handler), store).RestoreAsync(default);

        Assert.Equal(RestoreOutcome.Restored, outcome);
        Assert.Equal("refresh-2", session!.RefreshToken);
        Assert.Equal("refresh-2", store.Token);
        Assert.Contains("\"refreshToken\":\"refresh-1\"", handler.Bodies[0]);
    }

    [Fact]
    public async Task RestoreClearsARejectedTokenAndSkipsTheCallWithNothingStored()
    {
        var handler = Api();
        var store = new MemorySessionStore("expired");
        var workflow = new AuthenticationWorkflow(new PridevioApiClient(TestData.Configuration, handler), store);

        // The first restore spends one request on the rejected token and clears it; the second
        // finds nothing stored and makes no call, hence exactly one recorded request.
        Assert.Equal(RestoreOutcome.InvalidSession, (await workflow.RestoreAsync(default)).Outcome);
        Assert.Null(store.Token);
        Assert.Equal(RestoreOutcome.NoStoredSession, (await workflow.RestoreAsync(default)).Outcome);
        Assert.Single(handler.Requests);
    }

    [Fact]
    public async Task SignOutForgetsTheStoredSession()
    {
        var store = new MemorySessionStore("refresh-1");

        // The store must end up empty even though the default stub rejects any request the logout
        // might make.
        await new AuthenticationWorkflow(new PridevioApiClient(TestData.Configuration, Api()), store).LogoutAsync(default);

        Assert.Null(store.Token);
    }

    [Fact]
    public async Task A401IsRetriedOnceWithTheRenewedTokenAndTheRotationIsStored()
    {
        var accountApi = new PridevioApiClient(TestData.Configuration, Api((path, _) => path == "/account/auth/token"
            ? StubHandler.Json(new { token = "access-2", refreshToken = "refresh-2", twoFactorRequired = false }) : null));
        var store = new MemorySessionStore("refresh-1");
        var renewer = new SessionRenewer(accountApi, store);
        renewer.Start("access-1", "refresh-1");
        // The platform stub accepts only "access-2", so the first call with "access-1" gets a 401,
        // and success takes exactly one retry, giving two recorded requests.
        var platform = new StubHandler(request => request.Headers.Authorization?.Parameter == "access-2"
            ? StubHandler.Json(new { online = true, channel = new { id = "ch1", productId = "p1", name = "Alpha" } })
            : StubHandler.Json(null, HttpStatusCode.Unauthorized, false, "UNAUTHORIZED"));
        // TokenRenewer is the hook the client calls after a 401; here it refreshes through the
        // account stub above.
        using var api = new LauncherApiClient(new Uri("https://api.test/"), platform) { TokenRenewer = renewer.RenewAsync };

        var presence = await api.GetPresenceAsync("access-1");

        Assert.True(presence.Online);
        Assert.Equal(2, platform.Requests.Count);
        Assert.Equal("refresh-2", store.Token);
        // A second caller still holding the stale token gets the renewed one without a new refresh.
        Assert.Equal("access-2", await renewer.RenewAsync("access-1", default));
    }

    [Fact]
    public async Task ARejectedRenewalEndsTheSession()
    {
        var store = new MemorySessionStore("refresh-1");
        // No override for the token endpoint, so renewal itself is rejected with 401.
        var renewer = new SessionRenewer(new PridevioApiClient(TestData.Configuration, Api()), store);
        renewer.Start("access-1", "refresh-1");
        using var api = new LauncherApiClient(new Uri("https://api.test/"),
            new StubHandler(_ => StubHandler.Json(null, HttpStatusCode.Unauthorized, false))) { TokenRenewer = renewer.RenewAsync };
        var expired = 0;
        api.SessionExpired += () => expired++;

        // Every platform request gets 401, so the client must give up with SESSION_EXPIRED, raise
        // SessionExpired once and leave the store empty.
        var error = await Assert.ThrowsAsync<LauncherApiException>(() => api.GetSettingsAsync("access-1"));

        Assert.Equal("SESSION_EXPIRED", error.Code);
        Assert.Equal(1, expired);
        Assert.Null(store.Token);
    }
}
