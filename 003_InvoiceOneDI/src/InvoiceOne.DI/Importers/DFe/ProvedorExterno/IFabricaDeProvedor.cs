namespace InvoiceOne.DI.Importers.DFe.ProvedorExterno
{
    // Um provedor externo de DF-e (Arquivei, ...): o que o ServicoDistribuicaoDfeProvedorExterno pede a ele.
    public interface IFabricaDeProvedor
    {
        bool TestarConexao();
        TransmitirManifestoRetorno InformarConclusaoDaIntegracao(string chaveAcesso);
        TransmitirManifestoRetorno ConsultarManifestoDfe(TransmitirManifestoEnvio manifestoEnvio);
        TransmitirManifestoRetorno TransmitirManifestoDfe(TransmitirManifestoEnvio manifestoEnvio);
        RequisicaoRetorno ConsultaDfe(ModeloDocumentoDfe modeloDfe);
    }
}
