namespace InvoiceOne.DI.Importers.NfseWeb.Infra
{
    // How the NFS-e API checks the provider when a consultation is registered (OpcoesRegistrarConsulta).
    public enum TipoDeValidacao
    {
        Nenhum = 0,
        CnpjPrestador = 1,
        CnpjImPrestador = 2
    }
}
