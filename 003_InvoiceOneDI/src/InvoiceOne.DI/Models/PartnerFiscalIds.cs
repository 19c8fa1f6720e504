using InvoiceOne.DI.Settings;
using TaxOne.Tipos;

namespace InvoiceOne.DI.Models
{
    // indFinal informado no documento ou no parceiro (campo de usuário U_TX_IndFinal: "0" normal, "1" consumidor final);
    // Padrao quando não informado, e então o cadastro do parceiro decide (PartnerFiscalIds.IsConsumidor).
    public enum IndicadorFinalEnum
    {
        Padrao = -1,
        Normal = 0,
        ConsumidorFinal = 1
    }

    // Identificação fiscal do emitente, destinatário, local de retirada ou de entrega de uma NF-e.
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

        // Os identificadores como a NF-e os recebe: só dígitos (e as letras do novo CNPJ).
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

        // indFinal = 1: como informado, senão uma pessoa física (CPF) ou um parceiro que não é contribuinte do ICMS.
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
