namespace InvoiceOne.DI.Importers.DFe.ProvedorExterno
{
    // An external DF-e provider (Arquivei, ...): what ServicoDistribuicaoDfeProvedorExterno asks of it.
    public interface IFabricaDeProvedor
    {
        bool TestarConexao();
        TransmitirManifestoRetorno InformarConclusaoDaIntegracao(string chaveAcesso);
        TransmitirManifestoRetorno ConsultarManifestoDfe(TransmitirManifestoEnvio manifestoEnvio);
        TransmitirManifestoRetorno TransmitirManifestoDfe(TransmitirManifestoEnvio manifestoEnvio);
        RequisicaoRetorno ConsultaDfe(ModeloDocumentoDfe modeloDfe);
    }
}
