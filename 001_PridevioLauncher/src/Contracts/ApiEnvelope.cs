using System.Text.Json.Serialization;

namespace Pridevio.Launcher.Contracts;

/// <summary>Wraps all API responses in one typed success or error envelope.</summary>
public sealed record ApiEnvelope<T>(
    [property: JsonPropertyName("success")] bool Success,
    [property: JsonPropertyName("status")] int Status,
    [property: JsonPropertyName("code")] string? Code,
    [property: JsonPropertyName("data")] T? Data);
