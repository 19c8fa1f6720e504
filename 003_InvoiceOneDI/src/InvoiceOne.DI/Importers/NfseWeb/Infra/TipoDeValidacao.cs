namespace InvoiceOne.DI.Importers.NfseWeb.Infra
{
    // Como a API de NFS-e verifica o prestador quando uma consulta é registrada (OpcoesRegistrarConsulta).
    public enum TipoDeValidacao
    {
        Nenhum = 0,
        CnpjPrestador = 1,
        CnpjImPrestador = 2
    }
}
