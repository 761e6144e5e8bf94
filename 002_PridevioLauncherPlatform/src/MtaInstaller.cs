/*
 * Downloads the MTA client installer and runs it silently into a chosen folder. Before that it
 * checks the manifest shape, the argument template and the target folder. The single manifest file
 * is downloaded under the fixed name mta-setup.exe into the staging root, and the runner then
 * launches it. Any nonzero exit code becomes an InstallationException whose code names that exit
 * value.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace Pridevio.Launcher.Platform;

public sealed class MtaInstaller(
    SecureDownloader downloader,
    IInstallerRunner runner,
    IMtaInstallTargetVerifier? targetVerifier = null)
{
    public async Task InstallAsync(
        PackageManifest manifest,
        string installerArgs,
        string stagingRoot,
        string mtaRoot,
        IReadOnlyList<Mirror> mirrors,
        CancellationToken ct = default,
        DownloadControl? control = null,
        IProgress<long>? bytesDownloaded = null)
    {
        if (manifest.Schema != 1
            || manifest.Package?.Kind != "MTA_CLIENT"
            || manifest.Package.Target != "MTA_ROOT"
            || manifest.Package.InstallMode != "INSTALLER"
            || manifest.Files is not { Count: 1 })
            throw new InvalidDataException("Pacote do instalador MTA inválido.");
        // Only this exact silent template is allowed. {dir} is never substituted; the real
        // arguments are built below as /S /D= plus the target.
        if (!string.Equals(installerArgs?.Trim(), "/S /D={dir}", StringComparison.OrdinalIgnoreCase))
            throw new InvalidDataException("Argumentos do instalador MTA não suportados.");
        var target = Path.GetFullPath(mtaRoot);
        // The target goes onto the command line unquoted, so quotes, line breaks and NUL are
        // rejected to keep it one path.
        if (target.IndexOfAny(new[] { '"', '\r', '\n', '\0' }) >= 0)
            throw new InvalidDataException("Pasta do MTA inválida.");
        // If there is no verifier, or the verifier cannot confirm the target, the installation is
        // refused rather than run.
        if (targetVerifier is null || !await targetVerifier.IsTargetGuaranteedAsync(target, ct))
            throw new InvalidOperationException(
                "O destino do instalador MTA não pôde ser garantido; a instalação automática está bloqueada.");

        var installer = manifest.Files[0];
        if (installer.Path is null || !installer.Path.EndsWith(".exe", StringComparison.OrdinalIgnoreCase))
            throw new InvalidDataException("O pacote MTA não contém um instalador EXE.");
        var staged = installer with { Path = "mta-setup.exe" };
        await downloader.DownloadAsync(staged, stagingRoot, mirrors, ct, control, bytesDownloaded);

        var installerPath = ManifestValidation.ResolveDestination(stagingRoot, staged.Path);
        var code = await runner.RunAsync(installerPath, "/S /D=" + target, ct);
        if (code != 0)
            throw new InstallationException(
                $"MTA_INSTALLER_EXIT_{code}",
                $"O instalador do MTA terminou com código {code}.",
                null);
    }
}
