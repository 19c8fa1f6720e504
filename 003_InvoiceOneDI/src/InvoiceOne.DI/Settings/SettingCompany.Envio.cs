namespace InvoiceOne.DI.Settings
{
    // What the sending of the documents reads from the company's setting (not stored: taken from the stored fields).
    public partial class SettingCompany
    {
        // Outcome message of the last licence check of this setting (set by LicenciamentoExtentions).
        public string MensagemLicenciamento { get; set; }

        // The API of the documents is the cloud one when the SEFAZ provider is Cloud Fiori.
        public bool UseCloudApi
        {
            get { return ProvedorSefazIdEnum == ProvedorSefazEnum.CloudFiori; }
        }

        // The company emits in EPEC contingency for the document's model (65 = NFC-e, otherwise NF-e).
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
