/*
 * Holds a business partner's registry, address, fiscal ids, contact data and CNAE. It also
 * provides checks and in-place normalisation. CheckAddress and CheckFiescalIds throw an Exception
 * whose message names the pSource origin, so the caller can tell which party failed. FormatNumber
 * rewrites CNAE, TaxId0, TaxId4 and ZipCode in place, so run any validation of raw digits before
 * it. FillAddrTypeByStreetIfNull can split Street and change it.
 */
using System;
using InvoiceOne.DI.Importers.Xmls;
using TaxOne.Tipos;

namespace InvoiceOne.DI.Processes
{
    public class Receiver
    {
        public string CardCode { get; set; }
        public string CardName { get; set; }
        public string CardFName { get; set; }
        public string AddrType { get; set; }
        public string Street { get; set; }
        public string StreetNo { get; set; }
        public string Building { get; set; }
        public string Block { get; set; }
        public string IbgeCode { get; set; }
        public string County { get; set; }
        public int CountyId { get; set; }
        public string CountyName { get; set; }
        public string State { get; set; }
        public string ZipCode { get; set; }
        public string BacenCode { get; set; }
        public string CountryName { get; set; }
        public string CountryId { get; set; }
        public string TaxId0 { get; set; }
        public string TaxId1 { get; set; }
        public string TaxId2 { get; set; }
        public string TaxId3 { get; set; }
        public string TaxId4 { get; set; }
        public string TaxId5 { get; set; }
        public string TaxId8 { get; set; }
        public string Phone1 { get; set; }
        public string Phone2 { get; set; }
        public string EMail { get; set; }
        public bool ConsiderarDadosFiscais { get; set; }
        public string Cnae { get; set; }
        public string AddressName { get; set; }
        public IXml Xml { get; set; }

        public int CnaeId { get; set; }
        public string CnaeName { get; set; }

        /// <summary>
        /// Checks run in this order, so the first missing field decides the message. County rejects
        /// whitespace-only text, but Street, StreetNo and Block reject only null or empty.
        /// </summary>
        public void CheckAddress(string pSource)
        {
            if (String.IsNullOrWhiteSpace(County))
                throw new Exception(String.Format("Código do Município do parceiro é inválido. Origem [{0}]", pSource));

            if (String.IsNullOrEmpty(Street))
                throw new Exception(String.Format("O Endereço do Parceiro de Negócios é inválido. Origem [{0}]", pSource));

            if (String.IsNullOrEmpty(StreetNo))
                throw new Exception(String.Format("O N° do Endereço do Parceiro de Negócios é inválido. Origem [{0}]", pSource));

            if (String.IsNullOrEmpty(Block))
                throw new Exception(String.Format("O Bairro do Endereço do Parceiro de Negócios é inválido. Origem [{0}]", pSource));
        }

        /// <summary>
        /// Throws only when pSource is exactly "Transportador" (case-sensitive), TaxId1 is null or
        /// empty, and IsExterior is false.
        /// </summary>
        public void CheckFiescalIds(bool isImporter, bool isExporter, string pSource)
        {
            if (pSource.Equals("Transportador") &&
                string.IsNullOrEmpty(TaxId1) && !IsExterior())
                throw new Exception($"Dados de Identificação Fiscal IE do parceiro não informada. Origem [{pSource}]");
        }

        /// <summary>
        /// A partner counts as foreign if either its IBGE code is 9999999 or its state is EX.
        /// </summary>
        public bool IsExterior()
        {
            return IbgeCode == "9999999" || State == "EX";
        }

        /// <summary>
        /// True when TaxId4 is null, empty or only whitespace, since it is trimmed before the test.
        /// </summary>
        public bool UseCnpj()
        {
            return String.IsNullOrEmpty(TaxId4?.Trim());
        }

        /// <summary>
        /// Passes a pattern grouping 3-3-3-2 digits and a replacement joining the groups with dots
        /// and a hyphen.
        /// </summary>
        private void FormatCpf()
        {
            TaxId4 = TaxId4.FormatNumberRex(@"(\d{3})(\d{3})(\d{3})(\d{2})", @"$1.$2.$3-$4");
        }

        private void FormatCnpj()
        {
            TaxId0 = TaxId0.FormatNumberRex(@"(\d{2})(\d{3})(\d{3})(\d{4})(\d{2})", @"$1.$2.$3/$4-$5");
        }

        private void FormatCnae()
        {
            Cnae = Cnae.FormatNumberRex(@"(\d{4})(\d{1})(\d{2})", @"$1-$2/$3");
        }

        private void FormatZipCode()
        {
            ZipCode = ZipCode.FormatNumberRex(@"(\d{5})(\d{3})", @"$1-$2");
        }

        /// <summary>
        /// Mutates four properties in place, so calling it twice reformats text that has already
        /// been formatted.
        /// </summary>
        internal void FormatNumber()
        {
            FormatCnae();
            FormatCnpj();
            FormatCpf();
            FormatZipCode();
        }

        /// <summary>
        /// Does nothing if AddrType is already set or Street is blank. Otherwise it trims Street
        /// and moves its first word into AddrType. For example, " Rua das Flores " gives AddrType
        /// "Rua" and Street "das Flores". A single word with no space is only trimmed.
        /// </summary>
        internal void FillAddrTypeByStreetIfNull()
        {
            if (!string.IsNullOrWhiteSpace(AddrType) || string.IsNullOrWhiteSpace(Street))
                return;

            Street = Street.Trim();
            var separatorIndex = Street.IndexOf(' ');

            if (separatorIndex == -1 || Street.Length == separatorIndex)
                return;

            AddrType = Street.Substring(0, separatorIndex).Trim();
            Street = Street.Substring(separatorIndex).Trim();
        }
    }
}
