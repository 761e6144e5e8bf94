/*
 * Runs the launcher's sign-in lifecycle by combining the API client with the encrypted
 * refresh-token store. On restore, a saved refresh token is exchanged for a new token pair.
 * Interactive login runs the password step, then the email-code step, then EstablishSessionAsync.
 * Both paths end in CreateSessionAsync, which checks the tokens and loads the profile and
 * characters before any session object exists. The store is cleared when a restore is rejected,
 * when the user chooses not to be remembered, and on logout.
 */
using Pridevio.Launcher.Contracts;
using Pridevio.Launcher.Infrastructure;

namespace Pridevio.Launcher.Features.Authentication;

/// <summary>Coordinates secure session restoration, login, profile refresh, and logout.</summary>
public sealed class AuthenticationWorkflow
{
    private readonly PridevioApiClient _api;
    private readonly ISecureSessionStore _sessionStore;

    /// <summary>Initializes the workflow.</summary>
    public AuthenticationWorkflow(PridevioApiClient api, ISecureSessionStore sessionStore)
    {
        _api = api; _sessionStore = sessionStore;
    }

    /// <summary>Attempts to restore an authenticated session from the encrypted store.</summary>
    public async Task<(RestoreOutcome Outcome, AuthenticatedSession? Session)> RestoreAsync(CancellationToken cancellationToken)
    {
        var storedToken = await _sessionStore.ReadRefreshTokenAsync(cancellationToken).ConfigureAwait(false);
        // A missing or blank token returns here without any network call.
        if (string.IsNullOrWhiteSpace(storedToken)) return (RestoreOutcome.NoStoredSession, null);

        LoginPayload tokenData;
        // Only a 400 or 401 response means the server rejected the token, so only then is the
        // stored token deleted. Timeouts, cancellation and other statuses propagate, and the
        // stored token is kept.
        try
        {
            tokenData = await _api.RefreshAsync(storedToken, cancellationToken).ConfigureAwait(false);
        }
        catch (PridevioApiException ex) when (ex.StatusCode is System.Net.HttpStatusCode.BadRequest or System.Net.HttpStatusCode.Unauthorized)
        {
            await _sessionStore.ClearAsync(cancellationToken).ConfigureAwait(false);
            return (RestoreOutcome.InvalidSession, null);
        }
        // Tokens rotate: persist the replacement refresh token before loading the session.
        var currentRefresh = string.IsNullOrWhiteSpace(tokenData.RefreshToken) ? storedToken : tokenData.RefreshToken;
        // When the response omits a refresh token, the stored one is reused and nothing is
        // rewritten. For example, an empty RefreshToken leaves currentRefresh equal to
        // storedToken.
        if (!string.IsNullOrWhiteSpace(tokenData.RefreshToken))
        {
            await _sessionStore.SaveRefreshTokenAsync(currentRefresh, cancellationToken).ConfigureAwait(false);
        }
        // If loading the profile or characters fails here, the rotated token has already been
        // saved, so the next restore starts from that token.
        var session = await CreateSessionAsync(tokenData.Token, currentRefresh, cancellationToken).ConfigureAwait(false);
        return (RestoreOutcome.Restored, session);
    }

    /// <summary>Submits username and password to begin an interactive login.</summary>
    public async Task<LoginPayload> StartLoginAsync(string user, string password, CancellationToken cancellationToken) =>
        await _api.LoginAsync(user, password, cancellationToken).ConfigureAwait(false);

    /// <summary>Submits the E-mail code after the password step succeeds.</summary>
    public Task<LoginPayload> CompleteTwoFactorAsync(string token, string code, CancellationToken cancellationToken) =>
        _api.LoginTwoFactorAsync(token, code, cancellationToken);

    /// <summary>Loads profile data and optionally stores the refresh token in the secure session store.</summary>
    public async Task<AuthenticatedSession> EstablishSessionAsync(
        LoginPayload tokens, bool rememberSession, CancellationToken cancellationToken)
    {
        var session = await CreateSessionAsync(tokens.Token, tokens.RefreshToken, cancellationToken).ConfigureAwait(false);
        // Saving happens only after CreateSessionAsync succeeds. Not remembering also deletes any
        // earlier saved token, so an older session cannot be restored on a later launch.
        if (rememberSession) await _sessionStore.SaveRefreshTokenAsync(session.RefreshToken, cancellationToken).ConfigureAwait(false);
        else await _sessionStore.ClearAsync(cancellationToken).ConfigureAwait(false);
        return session;
    }

    /// <summary>Removes the encrypted refresh token.</summary>
    public Task LogoutAsync(CancellationToken cancellationToken) => _sessionStore.ClearAsync(cancellationToken);

    private async Task<AuthenticatedSession> CreateSessionAsync(
        string accessToken, string refreshToken, CancellationToken cancellationToken)
    {
        // A blank token in either position becomes a 502 PridevioApiException, the same type the
        // API client throws.
        if (string.IsNullOrWhiteSpace(accessToken) || string.IsNullOrWhiteSpace(refreshToken))
        {
            throw new PridevioApiException("INVALID_AUTH_RESPONSE", "A API não retornou uma sessão válida.", System.Net.HttpStatusCode.BadGateway);
        }
        // Profile and characters load at the same time with the same access token. WhenAll
        // rethrows on failure, so a session is built only if both calls succeed, and the later
        // awaits just read the finished results.
        var profileTask = _api.GetProfileAsync(accessToken, cancellationToken);
        var charactersTask = _api.GetCharactersAsync(accessToken, cancellationToken);
        await Task.WhenAll(profileTask, charactersTask).ConfigureAwait(false);
        return new AuthenticatedSession(accessToken, refreshToken, await profileTask.ConfigureAwait(false), await charactersTask.ConfigureAwait(false));
    }
}
