/*
 * Async contract to read, save and clear a stored refresh token; reading may yield null.
 */
namespace Pridevio.Launcher.Infrastructure;

public interface ISecureSessionStore
{
    Task<string?> ReadRefreshTokenAsync(CancellationToken cancellationToken);

    Task SaveRefreshTokenAsync(string refreshToken, CancellationToken cancellationToken);

    Task ClearAsync(CancellationToken cancellationToken);
}
