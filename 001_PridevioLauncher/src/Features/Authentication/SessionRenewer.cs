/*
 * Exchanges a refresh token with the API for a new access token, keeping the newest access and
 * refresh tokens in memory. Start seeds both tokens. Callers then pass the access token that
 * failed to RenewAsync, which lets one caller run at a time through a single-slot semaphore.
 */
using Pridevio.Launcher.Infrastructure;

namespace Pridevio.Launcher.Features.Authentication;

/// <summary>
/// Renewal is serialized so concurrent requests cannot present the same
/// consumed rotating refresh token.
/// </summary>
public sealed class SessionRenewer(PridevioApiClient api, ISecureSessionStore store)
{
    private readonly SemaphoreSlim _gate = new(1, 1);
    private string? _refreshToken;
    private string? _latestAccessToken;

    public void Start(string accessToken, string refreshToken)
    {
        _latestAccessToken = accessToken;
        _refreshToken = refreshToken;
    }

    public async Task<string?> RenewAsync(string staleAccessToken, CancellationToken ct)
    {
        await _gate.WaitAsync(ct);
        try
        {
            // A different latest token means another caller renewed while this one waited, so that
            // token is reused and the refresh token is not spent again.
            if (_latestAccessToken is not null && _latestAccessToken != staleAccessToken)
            {
                return _latestAccessToken;
            }

            var refreshToken = _refreshToken ?? await store.ReadRefreshTokenAsync(ct);
            if (string.IsNullOrWhiteSpace(refreshToken))
            {
                return null;
            }
            try
            {
                var payload = await api.RefreshAsync(refreshToken, ct);
                if (string.IsNullOrWhiteSpace(payload.Token))
                {
                    return null;
                }
                if (!string.IsNullOrWhiteSpace(payload.RefreshToken))
                {
                    _refreshToken = payload.RefreshToken;
                    // The rotated token is written back only when the store already holds one;
                    // otherwise it lives only in memory.
                    if (!string.IsNullOrWhiteSpace(await store.ReadRefreshTokenAsync(ct)))
                    {
                        await store.SaveRefreshTokenAsync(payload.RefreshToken, ct);
                    }
                }
                _latestAccessToken = payload.Token;
                return payload.Token;
            }
            catch (PridevioApiException ex) when (ex.StatusCode is System.Net.HttpStatusCode.BadRequest or System.Net.HttpStatusCode.Unauthorized)
            {
                // A 400 or 401 ends the session, so both copies of the refresh token are dropped
                // and null is returned; other errors propagate to the caller.
                _refreshToken = null;
                await store.ClearAsync(ct);
                return null;
            }
        }
        finally
        {
            _gate.Release();
        }
    }
}
