using System.Diagnostics;

namespace Pridevio.Launcher.Services;

/// <summary>
/// Times a block and writes its duration to the debug output when disposed.
/// </summary>
public readonly struct PerfScope(string name) : IDisposable
{
    private readonly long _started = Stopwatch.GetTimestamp();

    public void Dispose() => Debug.WriteLine($"[perf] {name}: {Stopwatch.GetElapsedTime(_started).TotalMilliseconds:N1} ms");
}
