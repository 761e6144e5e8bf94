using System.ComponentModel;
using System.Diagnostics;
using Pridevio.Launcher.Platform;

namespace Pridevio.Launcher.Services;

/// <summary>
/// Runs an installer through the shell, so Windows asks for the rights its manifest requests, and
/// waits for its exit code.
/// </summary>
public sealed class WindowsInstallerRunner : IInstallerRunner
{
    /// <summary>
    /// Windows' ERROR_CANCELLED, returned when the player declines the administrator prompt.
    /// </summary>
    private const int ErrorCancelled = 1223;

    /// <summary>
    /// Cancelling stops the wait only; an installer already running is left to finish.
    /// </summary>
    public async Task<int> RunAsync(string executable, string arguments, CancellationToken cancellationToken)
    {
        Process? process;
        try
        {
            process = Process.Start(new ProcessStartInfo(executable, arguments)
            {
                UseShellExecute = true,
                WorkingDirectory = Path.GetDirectoryName(executable)!
            });
        }
        catch (Win32Exception error) when (error.NativeErrorCode == ErrorCancelled)
        {
            return ErrorCancelled;
        }
        using (process ?? throw new InvalidOperationException("O instalador não pôde ser iniciado."))
        {
            await process.WaitForExitAsync(cancellationToken);
            return process.ExitCode;
        }
    }
}
