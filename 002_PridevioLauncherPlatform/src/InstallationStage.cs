namespace Pridevio.Launcher.Platform;

/// <summary>
/// Estágios reportados pelo instalador durante a instalação/verificação.
/// </summary>
public sealed record InstallationStage(
    string Stage,
    string? PackageKey = null,
    int Completed = 0,
    int Total = 0,
    long BytesDone = 0,
    long BytesTotal = 0
);

/// <summary>
/// Resumo final retornado quando a instalação termina.
/// </summary>
public sealed record InstallSummary(
    int FilesChecked,
    int FilesFixed
)
{
    /// <summary>
    /// Texto curto para exibir ao usuário quando o processo termina.
    /// </summary>
    public string Describe() => FilesChecked switch
    {
        > 0 when FilesFixed >= FilesChecked => $"{FilesChecked:N0} arquivos instalados",
        > 0 when FilesFixed == 0 => $"Tudo certo: {FilesChecked:N0} arquivos verificados",
        > 0 => $"{FilesChecked:N0} arquivos verificados, {FilesFixed:N0} atualizados",
        _ => "Os arquivos do Pridevio foram verificados."
    };
}
