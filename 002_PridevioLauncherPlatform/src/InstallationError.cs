namespace Pridevio.Launcher.Platform;
using System.IO;
using System.Net.Http;
using System.Text.RegularExpressions;

/// <summary>Typed installation failure with a bounded diagnostic code.</summary>
public sealed class InstallationException(string code, string message, Exception? inner = null) : Exception(message, inner)
{
    public string Code { get; } = code;
}

/// <summary>Converts low-level failures into stable codes and actionable text.</summary>
public static class InstallationErrors
{
    // Win32 ERROR_DISK_FULL (0x80070070) and ERROR_HANDLE_DISK_FULL
    // (0x80070027) surface as IOException when the launcher folder fills up.
    const int ErrorDiskFull = unchecked((int)0x80070070);
    const int ErrorHandleDiskFull = unchecked((int)0x80070027);

    /// <summary>
    /// Order matters: coded exceptions first, then specific IOException cases before the generic
    /// IO_ERROR.
    /// </summary>
    public static string CodeFor(Exception error) => error switch
    {
        InstallationException coded => coded.Code,
        // The downloader wraps every mid-stream failure in generic IOExceptions;
        // a full disk would otherwise read as a low-level "I/O" problem.
        IOException io when io.HResult is ErrorHandleDiskFull or ErrorDiskFull => "DISK_FULL",
        IOException { InnerException: InvalidDataException { Message: "Hash do arquivo divergente." } } => "HASH_MISMATCH",
        IOException { Message: "Espaço em disco insuficiente." } => "DISK_FULL",
        IOException => "IO_ERROR",
        UnauthorizedAccessException => "ACCESS_DENIED",
        HttpRequestException => "NETWORK",
        TaskCanceledException => "TIMEOUT",
        InvalidDataException invalid when invalid.Message.StartsWith("Hash", StringComparison.Ordinal) =>
            "HASH_MISMATCH",
        _ => "INSTALL_FAILED"
    };

    // Pull the folder out of the message when the failure carries one, so the
    // player sees which place was full or blocked.
    public static string? FolderOf(Exception error)
    {
        // Only a drive-letter path in single quotes is recognised, e.g. 'C:\Games\x.dll' yields
        // C:\Games.
        var path = Regex.Match(error.Message ?? "", @"'(?<path>[A-Za-z]:[\\/][^']+)'").Groups["path"].Value;
        if (path.Length == 0) return null;
        var folder = Path.GetDirectoryName(path);
        // A bare drive root has no parent directory, so the matched path itself is returned.
        return string.IsNullOrEmpty(folder) ? path : folder;
    }

    public static string MessageFor(Exception error) => CodeFor(error) switch
    {
        "DISK_FULL" => error is InstallationException coded
            ? coded.Message + " Libere espaço ou escolha outra unidade e tente de novo."
            : "Não há espaço livre suficiente no disco. Libere espaço e tente de novo.",
        "ACCESS_DENIED" => FolderOf(error) is { } damaged
            ? "O Windows não permitiu gravar em " + damaged + ". Escolha outra pasta ou verifique o antivírus."
            : "O Windows não permitiu gravar na pasta. Escolha outra pasta ou verifique o antivírus.",
        "NETWORK" or "TIMEOUT" =>
            "Sem conexão com o servidor. Verifique sua internet e tente de novo.",
        "HASH_MISMATCH" =>
            "Um arquivo baixado veio corrompido. Tente de novo; se repetir, use Verificar instalação.",
        "GTA_NOT_FOUND" =>
            "O GTA San Andreas é necessário para jogar. Instale o jogo original e tente de novo.",
        "CACHE_NOT_FOUND" =>
            "Não foi possível localizar a pasta de recursos do MTA.",
        "MTA_BUILD_UNKNOWN" =>
            "Não foi possível confirmar a versão do MTA instalada.",
        var code when code.StartsWith("MTA_INSTALLER_EXIT_", StringComparison.Ordinal) =>
            "O instalador do MTA não terminou. Se pediu permissão de administrador, aceite; um antivírus também pode bloquear.",
        "IO_ERROR" when FolderOf(error) is { } damaged =>
            "Falha ao gravar em " + damaged + ". Verifique o disco e o antivírus.",
        "IO_ERROR" =>
            "Falha ao gravar os arquivos. Verifique o disco e o antivírus.",
        _ => error.Message
    };
}
