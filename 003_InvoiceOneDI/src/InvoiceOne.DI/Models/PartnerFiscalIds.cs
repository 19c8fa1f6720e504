using InvoiceOne.DI.Settings;
using TaxOne.Tipos;

namespace InvoiceOne.DI.Models
{
    // indFinal asked on the document or partner (user field U_TX_IndFinal: "0" normal, "1" final consumer);
    // Padrao when not informed, then the partner's registration decides (PartnerFiscalIds.IsConsumidor).
    public enum IndicadorFinalEnum
    {
        Padrao = -1,
        Normal = 0,
        ConsumidorFinal = 1
    }

    // Fiscal identification of the issuer, recipient, pick-up or delivery party of an NF-e.
    public class PartnerFiscalIds
    {
        public string Cnpj { get; set; }

        public string Cpf { get; set; }

        public string IdEstrangeiro { get; set; }

        public string InscricaoEstadual { get; set; }

        public string InscricaoEstatualST { get; set; }

        public string InscricaoMunicipal { get; set; }

        public string Suframa { get; set; }

        public string Cnae { get; set; }

        public string State { get; set; }

        public IndicadorIeEnum IndicadorIeEnum { get; set; }

        public IndicadorFinalEnum IndicadorFinalEnum { get; set; } = IndicadorFinalEnum.Padrao;

        public TaxRegimeEnum CodigoRegimeTributario { get; set; }

        public TaxRegimeIssEnum CodigoRegimeTributarioIss { get; set; }

        public bool IsExporter { get; set; }

        public bool IsImporter { get; set; }

        public bool IsCnpj() => !string.IsNullOrWhiteSpace(Cnpj);

        public bool IsCpf() => !IsCnpj() && !string.IsNullOrWhiteSpace(Cpf);

        public string GetCnpjOrCpf() => IsCnpj() ? Cnpj : Cpf;

        public bool TemSuframa() => !string.IsNullOrWhiteSpace(Suframa);

        public bool IsOperacaoExterior() => IsExporter || IsImporter;

        // The ids as the NF-e takes them: digits (and the letters of the new CNPJ) only.
        internal void RemoveSimbols()
        {
            Cnpj = Cnpj.NoSimbols().NoSpaces();
            Cpf = Cpf.NoSimbols().NoSpaces();
            InscricaoEstadual = InscricaoEstadual.NoSimbols().NoSpaces();
            InscricaoEstatualST = InscricaoEstatualST.NoSimbols().NoSpaces();
            InscricaoMunicipal = InscricaoMunicipal.NoSimbols().NoSpaces();
            Suframa = Suframa.NoSimbols().NoSpaces();
            Cnae = Cnae.NoSimbols().NoSpaces();
        }

        // indFinal = 1: as informed, else a person (CPF) or a partner that does not pay ICMS.
        public bool IsConsumidor()
        {
            if (IndicadorFinalEnum != IndicadorFinalEnum.Padrao)
            {
                return IndicadorFinalEnum == IndicadorFinalEnum.ConsumidorFinal;
            }

            return IsCpf() || IndicadorIeEnum == IndicadorIeEnum.NaoContribuiente;
        }
    }
}
