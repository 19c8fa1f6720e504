/*
 * Adapts the tax node of an NFCom item to IXmlDetImposto. All work happens in the constructor,
 * which stores the node, fills the ICMS values from the first entry of Items and creates an empty
 * IPI amount. The runtime type of that entry decides which handler runs. Each ICMS handler copies
 * the CST and parsed decimals into TaxForIcms; the UF-destination handler writes into TaxForIcmsSt
 * instead. Handlers write into amount objects created just before the dispatch, so those objects
 * must exist first.
 */
using System.Linq;
using Nampula.DI.B1.Documents;
using TaxOne.Tipos;

namespace InvoiceOne.DI.Importers.Xmls.NFCom
{
    public class NfcomDetImpostoXml : IXmlDetImposto
    {
        private readonly TNFComInfNFComDetImposto _detImposto;

        public NfcomDetImpostoXml(TNFComInfNFComDetImposto nfcomProc)
        {
            // The node must be stored before TryLetIcms, because GetIcmsTag reads it.
            _detImposto = nfcomProc;
            TryLetIcms();
            TryLetIpi();
        }

        public DocumentTaxAmount TaxForIcms { get; private set; }
        public DocumentTaxAmount TaxForIcmsSt { get; private set; }
        public DocumentTaxAmount TaxForIpi { get; private set; }
        public decimal VFcpSt { get; private set; }
        public string CstForIcms { get; set; }
        public string OrigemForIcms { get; set; }
        public string CstForIpi { get; set; }
        public string cClassTrib { get; set; }
        public string cClassTribReg { get; set; }

        private void TryLetIpi()
        {
            // IPI stays an empty amount; nothing from the node is read into it.
            TaxForIpi = new DocumentTaxAmount();
        }

        private void TryLetIcms()
        {
            var icmsTag = GetIcmsTag();

            // Both amounts are created before the null check, so callers get non-null objects even
            // when Items holds no ICMS entry.
            TaxForIcms = new DocumentTaxAmount();
            TaxForIcmsSt = new DocumentTaxAmount();

            if (icmsTag == null) return;

            // Each as-cast yields null unless the tag is of that type, and ExecuteIfNotNull then
            // skips the handler.
            this.ExecuteIfNotNull(icmsTag as TNFComInfNFComDetImpostoICMS00, GetIcms00By);
            this.ExecuteIfNotNull(icmsTag as TNFComInfNFComDetImpostoICMS20, GetIcms20By);
            this.ExecuteIfNotNull(icmsTag as TNFComInfNFComDetImpostoICMS40, GetIcms40By);
            this.ExecuteIfNotNull(icmsTag as TNFComInfNFComDetImpostoICMS51, GetIcms51By);
            this.ExecuteIfNotNull(icmsTag as TNFComInfNFComDetImpostoICMS90, GetIcms90By);
            this.ExecuteIfNotNull(icmsTag as TNFComInfNFComDetImpostoICMSSN, GetIcmsSnBy);
            this.ExecuteIfNotNull(icmsTag as TNFComInfNFComDetImpostoICMSUFDest, GetIcmsUFDestBy);

        }

        private object GetIcmsTag()
        {
            // Only the first element is used, and an empty Items gives null.
            return _detImposto.Items.FirstOrDefault();
        }

        /// <summary>
        /// A generic helper that runs the handler only for a non-null cast result, which keeps the
        /// dispatch in TryLetIcms to one line per type.
        /// </summary>
        private void ExecuteIfNotNull<TT>(TT detImpostoIcms, System.Action<TT> getIcmsBy)
            where TT : class
        {
            if (detImpostoIcms != null)
                getIcmsBy(detImpostoIcms);
        }

        private void GetIcms00By(TNFComInfNFComDetImpostoICMS00 icms)
        {
            CstForIcms = icms.CST.ParseEnumToString();
            TaxForIcms.BaseSum = icms.vBC.ParseDecimalXml();
            TaxForIcms.TaxRate = icms.pICMS.ParseDecimalXml();
            TaxForIcms.TaxSum = icms.vICMS.ParseDecimalXml();
        }

        private void GetIcms20By(TNFComInfNFComDetImpostoICMS20 icms)
        {
            CstForIcms = icms.CST.ParseEnumToString();
            // The base reduction percentage goes into U_Reducao1.
            TaxForIcms.U_Reducao1 = icms.pRedBC.ParseDecimalXml();
            TaxForIcms.BaseSum = icms.vBC.ParseDecimalXml();
            TaxForIcms.TaxRate = icms.pICMS.ParseDecimalXml();
            TaxForIcms.TaxSum = icms.vICMS.ParseDecimalXml();
        }
        private void GetIcms40By(TNFComInfNFComDetImpostoICMS40 icms)
        {
            CstForIcms = icms.CST.ParseEnumToString();
            // For CST 40 and 51, only the exempted amount vICMSDeson is stored, as TaxSum; base
            // and rate keep their defaults.
            TaxForIcms.TaxSum = icms.vICMSDeson.ParseDecimalXml();
        }

        private void GetIcms51By(TNFComInfNFComDetImpostoICMS51 icms)
        {
            CstForIcms = icms.CST.ParseEnumToString();
            TaxForIcms.TaxSum = icms.vICMSDeson.ParseDecimalXml();
        }

        private void GetIcmsUFDestBy(TNFComInfNFComDetImpostoICMSUFDest icms)
        {
            // The destination-state value becomes the ST base and the issuing-state value the ST
            // tax; CstForIcms is left unset.
            TaxForIcmsSt.BaseSum = icms.vICMSUFDest.ParseDecimalXml();
            TaxForIcmsSt.TaxSum = icms.vICMSUFEmi.ParseDecimalXml();
        }

        private void GetIcms90By(TNFComInfNFComDetImpostoICMS90 icms)
        {
            CstForIcms = icms.CST.ParseEnumToString();
            TaxForIcms.BaseSum = icms.vBC.ParseDecimalXml();
            TaxForIcms.TaxRate = icms.pICMS.ParseDecimalXml();
            TaxForIcms.TaxSum = icms.vICMS.ParseDecimalXml();
        }

        private void GetIcmsSnBy(TNFComInfNFComDetImpostoICMSSN icms)
        {
            // The CST here is already a string, so it is copied without enum conversion.
            CstForIcms = icms.CST;
        }
    }
}
