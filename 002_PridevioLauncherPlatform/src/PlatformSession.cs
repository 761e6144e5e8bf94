/*
 * Pairs an access token with profile and character JSON; ToString returns fixed text that shows no
 * field values.
 */
using System.Text.Json;
namespace Pridevio.Launcher.Platform;
public sealed record PlatformSession(string AccessToken, JsonElement Profile, JsonElement Characters) { public override string ToString() => "PlatformSession { AccessToken = [redacted] }"; }
