namespace InvoiceOne.DI.Settings
{
    // Valores da tabela EnvioDeEmailStatus (EnvioDeEmailStatus.cs os semeia nesta ordem).
    public enum EnvioDeEmailStatusEnum
    {
        Nenhum = 0,
        AguardandoEnvioDeAutorizacao = 1,
        AguardandoEnvioDeCancelamento = 2,
        AguardandoEnvioDaCartaDeCorrecao = 3,
        AguardandoEnvioDeInutilizacao = 4,
        EnviadoAutorizacao = 5,
        EnviadoCancelamento = 6,
        EnviadoInutilizacao = 7,
        EnviadoCartaDeCorrecao = 8,
        Erro = 9,
        AguardandoEnvioDaProrrogacao = 10,
        AguardandoEnvioAtorInteressado = 11,
        EnviadoProrrogacao = 12,
        EnviadoAtorInteressado = 13,
        AguardandoEnvioInsucesso = 14,
        EnviadoInsucesso = 15,
        EnviadoEvento = 16,
        // Outros nomes de Nenhum: status ainda não definido
        NaoEnviar = Nenhum,
        Unknown = Nenhum
    }
}
