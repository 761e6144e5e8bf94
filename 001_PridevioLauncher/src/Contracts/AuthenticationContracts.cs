using System.Text.Json.Serialization;

namespace Pridevio.Launcher.Contracts;

/// <summary>
/// Answer of the login, two-factor and token endpoints. When TwoFactorRequired is true, Token is
/// the temporary token the e-mail code step sends back and RefreshToken is absent.
/// </summary>
public sealed record LoginPayload(
    [property: JsonPropertyName("token")] string Token,
    [property: JsonPropertyName("refreshToken")] string? RefreshToken,
    [property: JsonPropertyName("twoFactorRequired")] bool TwoFactorRequired);

/// <summary>The signed-in account as the profile endpoint returns it.</summary>
public sealed record AccountProfile(
    [property: JsonPropertyName("username")] string Username,
    [property: JsonPropertyName("email")] string Email,
    [property: JsonPropertyName("avatar")] string? Avatar,
    [property: JsonPropertyName("avatarUrl")] string? AvatarUrl);

/// <summary>One character of the account.</summary>
public sealed record CharacterProfile(
    [property: JsonPropertyName("id")] string Id,
    [property: JsonPropertyName("name")] string Name);

/// <summary>Wrapper the characters endpoint returns.</summary>
public sealed record CharacterList(
    [property: JsonPropertyName("characters")] IReadOnlyList<CharacterProfile> Characters);

/// <summary>An established session: both tokens, the profile and the characters.</summary>
public sealed record AuthenticatedSession(
    string AccessToken,
    string RefreshToken,
    AccountProfile Account,
    IReadOnlyList<CharacterProfile> Characters)
{
    /// <summary>Tokens print as [redacted], like the platform's session records.</summary>
    public override string ToString() => $"AuthenticatedSession {{ AccessToken = [redacted], RefreshToken = [redacted], Account = {Account.Username} }}";
}
