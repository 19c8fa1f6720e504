namespace InvoiceOne.DI.Settings
{
    // O que o envio dos documentos lê dos parâmetros da empresa (não gravado: tirado dos campos gravados).
    public partial class SettingCompany
    {
        // Mensagem do resultado da última verificação de licença destes parâmetros (definida pelo LicenciamentoExtentions).
        public string MensagemLicenciamento { get; set; }

        // A API dos documentos é a da nuvem quando o provedor da SEFAZ é o Cloud Fiori.
        public bool UseCloudApi
        {
            get { return ProvedorSefazIdEnum == ProvedorSefazEnum.CloudFiori; }
        }

        // A empresa emite em contingência EPEC para o modelo do documento (65 = NFC-e, senão NF-e).
        public bool EnvioEmEpec(string modelId)
        {
            if (modelId == "65")
            {
                return EmissionNfceIdEnum == EmissionTypeNfceEnum.ContigenciaEpec;
            }

            return EmissionIdEnum == EmissionTypeEnum.ContingenciaDPEC;
        }
    }
}
