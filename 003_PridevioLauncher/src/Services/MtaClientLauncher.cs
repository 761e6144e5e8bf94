using System.Diagnostics;
using Microsoft.Win32;
using Pridevio.Launcher.Platform;

namespace Pridevio.Launcher.Services;

/// <summary>
/// Finds the MTA 1.7 client, GTA San Andreas and the resource cache on this computer, and starts,
/// watches and closes MTA.
/// </summary>
public sealed class MtaClientLauncher
{
    private const string MtaKey = @"SOFTWARE\WOW6432Node\Multi Theft Auto: San Andreas All";
    private const string GtaKey = @"SOFTWARE\WOW6432Node\Rockstar Games\GTA San Andreas\Installation";
    /// <summary>
    /// The loader and the game process it starts; either one running means MTA is open.
    /// </summary>
    private static readonly string[] ClientProcesses = ["Multi Theft Auto", "gta_sa"];
    private string? _preferredExecutablePath;

    public void SetPreferredExecutablePath(string? path) => _preferredExecutablePath = path;

    /// <summary>
    /// The preferred path, the registered MTA 1.7 locations, the default folders, then the mtasa
    /// protocol handler, as MtaClientSelection orders them.
    /// </summary>
    public bool TryFindClient(out string executablePath)
    {
        var programs = new[] { Environment.SpecialFolder.ProgramFilesX86, Environment.SpecialFolder.ProgramFiles }
            .Select(folder => Path.Combine(Environment.GetFolderPath(folder), "MTA San Andreas 1.7"));
        executablePath = MtaClientSelection.Choose(
            _preferredExecutablePath,
            [ReadMachineValue(MtaKey + @"\1.7", "Last Install Location")],
            programs,
            ProtocolHandlerExecutable(),
            File.Exists) ?? "";
        return executablePath.Length > 0;
    }

    /// <summary>
    /// The folder an installed MTA records, else where the game records itself (ExePath, the quoted
    /// path of gta_sa.exe), else its default folder; those two only when they hold gta_sa.exe.
    /// </summary>
    public bool TryFindGtaDirectory(out string directory)
    {
        directory = ReadMachineValue(MtaKey + @"\Common", "GTA:SA Path")?.Trim().Trim('"') ?? "";
        if (directory.Length > 0 && Path.IsPathFullyQualified(directory) && Directory.Exists(directory)) return true;
        var recorded = ReadMachineValue(GtaKey, "ExePath")?.Trim().Trim('"');
        directory = new[]
            {
                recorded is { Length: > 0 } && Path.IsPathFullyQualified(recorded) ? Path.GetDirectoryName(recorded) : null,
                Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86), "Rockstar Games", "GTA San Andreas")
            }.FirstOrDefault(folder => folder is not null && File.Exists(Path.Combine(folder, "gta_sa.exe"))) ?? "";
        return directory.Length > 0;
    }

    /// <summary>
    /// The resources folder under MTA's configured file cache, when MTA has one.
    /// </summary>
    public bool TryFindResourceCache(out string resources)
    {
        var cache = ReadMachineValue(MtaKey + @"\Common", "File Cache Path");
        resources = cache is null ? "" : MtaCachePath.Resolve(Path.Combine(cache.Trim().Trim('"'), "mods", "deathmatch")) ?? "";
        return resources.Length > 0;
    }

    /// <summary>
    /// The client's file version (for example 1.7.0.23000), whose last part is the build; null
    /// when no client is found.
    /// </summary>
    public Version? GetMtaBuild()
    {
        if (!TryFindClient(out var executable)) return null;
        var info = FileVersionInfo.GetVersionInfo(executable);
        return new Version(info.FileMajorPart, info.FileMinorPart, info.FileBuildPart, info.FilePrivatePart);
    }

    public bool HasRunningClient()
    {
        var running = GetRunningClients();
        foreach (var process in running) process.Dispose();
        return running.Count > 0;
    }

    /// <summary>
    /// The caller disposes the processes it gets.
    /// </summary>
    public IReadOnlyList<Process> GetRunningClients() =>
        ClientProcesses.SelectMany(Process.GetProcessesByName).ToArray();

    /// <summary>
    /// Asks each client to close, then ends the ones still running after five seconds; true when
    /// all have exited.
    /// </summary>
    public async Task<bool> CloseRunningClientsAsync(IReadOnlyList<Process> clients, CancellationToken ct)
    {
        foreach (var client in clients.Where(client => !client.HasExited)) client.CloseMainWindow();
        using var grace = CancellationTokenSource.CreateLinkedTokenSource(ct);
        grace.CancelAfter(TimeSpan.FromSeconds(5));
        try { await Task.WhenAll(clients.Select(client => client.WaitForExitAsync(grace.Token))); }
        catch (OperationCanceledException) when (!ct.IsCancellationRequested) { }
        foreach (var client in clients.Where(client => !client.HasExited)) client.Kill(entireProcessTree: true);
        await Task.WhenAll(clients.Select(client => client.WaitForExitAsync(ct)));
        return clients.All(client => client.HasExited);
    }

    /// <summary>
    /// Starts MTA joining host:port; the caller disposes the process.
    /// </summary>
    public Process Start(string executable, string host, int port) =>
        Process.Start(new ProcessStartInfo(executable, $"mtasa://{host}:{port}")
        {
            WorkingDirectory = Path.GetDirectoryName(executable)!,
            UseShellExecute = false
        }) ?? throw new InvalidOperationException("O Multi Theft Auto não pôde ser iniciado.");

    private static string? ProtocolHandlerExecutable()
    {
        // The command reads like "C:\...\Multi Theft Auto.exe" "%1"; the executable is the
        // quoted first part.
        using var key = Registry.ClassesRoot.OpenSubKey(@"mtasa\shell\open\command");
        var command = (key?.GetValue(null) as string)?.Trim();
        if (string.IsNullOrEmpty(command)) return null;
        return command.StartsWith('"') ? command[1..Math.Max(1, command.IndexOf('"', 1))] : command.Split(' ')[0];
    }

    private static string? ReadMachineValue(string key, string name)
    {
        using var opened = Registry.LocalMachine.OpenSubKey(key);
        return opened?.GetValue(name) as string;
    }
}
