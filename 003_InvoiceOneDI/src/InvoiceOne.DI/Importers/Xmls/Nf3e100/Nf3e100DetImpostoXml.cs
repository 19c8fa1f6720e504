/*
 * Adapts the tax block of one NF3e line item into the IXmlDetImposto shape the importer reads,
 * filling ICMS, ICMS-ST and IPI amounts plus the ICMS origin and CST codes. All work happens in
 * the constructor: TryLetIcms creates empty amounts, checks which ICMS group the XML item holds
 * and runs the matching Get/Set method, then TryLetIpi creates an empty IPI amount. After
 * construction the values are a finished snapshot of the wrapped item.
 */
using System;
using Nampula.DI.B1.Documents;
using TaxOne.Tipos;
using TaxOne.Tipos.Log;

namespace InvoiceOne.DI.Importers.Xmls.Nf3e100
{
    public class Nf3e100DetImpostoXml : IXmlDetImposto
    {
        /// <summary>
        /// Generated XML type for the line item's tax node; its Item holds one ICMS group object
        /// whose runtime type selects the handler.
        /// </summary>
        private global::Nf3e100.TNF3eInfNF3eNFdetDetDetItemImposto _imposto;

        /// <summary>
        /// The constructor fills every computed property, so callers need no further call before
        /// reading them.
        /// </summary>
        public Nf3e100DetImpostoXml(global::Nf3e100.TNF3eInfNF3eNFdetDetDetItemImposto imposto)
        {
            _imposto = imposto;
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

        /// <summary>
        /// No IPI data is read from the item, so TaxForIpi is an empty amount and CstForIpi stays
        /// unset.
        /// </summary>
        private void TryLetIpi()
        {
            TaxForIpi = new DocumentTaxAmount();
        }

        private void TryLetIcms()
        {
            // The amounts are created before the null check, so TaxForIcms and TaxForIcmsSt are
            // non-null empty amounts even when the item carries no ICMS group.
            this.TaxForIcms = new DocumentTaxAmount();
            this.TaxForIcmsSt = new DocumentTaxAmount();

            if (_imposto.Item == null) return;

            // Each `as` cast yields null unless Item is that ICMS class, so only matching handlers
            // run. If Item is some other type, nothing runs and CstForIcms and OrigemForIcms stay
            // null.
            ExecuteIfNotNull(_imposto.Item as global::Nf3e100.TNF3eInfNF3eNFdetDetDetItemImpostoICMS00, 
                GetIcms00By);
            ExecuteIfNotNull(_imposto.Item as global::Nf3e100.TNF3eInfNF3eNFdetDetDetItemImpostoICMS10, 
                SetIcms10By);
            ExecuteIfNotNull(_imposto.Item as global::Nf3e100.TNF3eInfNF3eNFdetDetDetItemImpostoICMS20, 
                GetIcms20By);
            ExecuteIfNotNull(_imposto.Item as global::Nf3e100.TNF3eInfNF3eNFdetDetDetItemImpostoICMS40, 
                GetIcms40By);
            ExecuteIfNotNull(_imposto.Item as global::Nf3e100.TNF3eInfNF3eNFdetDetDetItemImpostoICMS51, 
                GetIcms51By);
            ExecuteIfNotNull(_imposto.Item as global::Nf3e100.TNF3eInfNF3eNFdetDetDetItemImpostoICMS90, 
                GetIcms90By);
        }

        /// <summary>
        /// Generic guard that runs the handler only when the cast succeeded, keeping the dispatch
        /// in TryLetIcms one line per ICMS group.
        /// </summary>
        private void ExecuteIfNotNull<TT>(TT detImpostoIcms, Action<TT> getIcmsBy) where TT : class
        {
            if (detImpostoIcms != null) 
                getIcmsBy.Invoke(detImpostoIcms);
        }

        private void GetIcms00By(global::Nf3e100.TNF3eInfNF3eNFdetDetDetItemImpostoICMS00 icms)
        {
            // Every handler sets the origin to "0" and never reads it from the XML.
            this.OrigemForIcms = "0";
            this.CstForIcms = "00";
            this.TaxForIcms.BaseSum = icms.vBC.ParseDecimalXml();
            this.TaxForIcms.TaxRate = icms.pICMS.ParseDecimalXml();
            this.TaxForIcms.TaxSum = icms.vICMS.ParseDecimalXml();
        }

        private void SetIcms10By(global::Nf3e100.TNF3eInfNF3eNFdetDetDetItemImpostoICMS10 icms)
        {
            OrigemForIcms = "0";
            CstForIcms = "10";
            TaxForIcms.BaseSum = icms.vBC.ParseDecimalXml();
            TaxForIcms.TaxRate = icms.pICMS.ParseDecimalXml();
            TaxForIcms.TaxSum = icms.vICMS.ParseDecimalXml();

            // Only group 10 fills the substitution amount and VFcpSt; other groups leave
            // TaxForIcmsSt empty and VFcpSt at zero.
            TaxForIcmsSt.BaseSum = icms.vBCST.ParseDecimalXml();
            TaxForIcmsSt.TaxRate = icms.pICMSST.ParseDecimalXml();
            TaxForIcmsSt.TaxSum = icms.vICMSST.ParseDecimalXml();
            VFcpSt = icms.vFCPST.ParseDecimalXml();
        }

        private void GetIcms20By(global::Nf3e100.TNF3eInfNF3eNFdetDetDetItemImpostoICMS20 icms)
        {
            OrigemForIcms = "0";
            CstForIcms = "20";
            // The base-reduction percentage goes into U_Reducao1 on the ICMS amount, alongside the
            // reduced base, rate and value.
            TaxForIcms.U_Reducao1 = icms.pRedBC.ParseDecimalXml();
            TaxForIcms.BaseSum = icms.vBC.ParseDecimalXml();
            TaxForIcms.TaxRate = icms.pICMS.ParseDecimalXml();
            TaxForIcms.TaxSum = icms.vICMS.ParseDecimalXml();
        }

        private void GetIcms40By(global::Nf3e100.TNF3eInfNF3eNFdetDetDetItemImpostoICMS40 icms)
        {
            OrigemForIcms = "0";
            // The CST is taken from the enum member name with "Item" removed. For example, a
            // member named Item41 gives "41".
            CstForIcms = icms.CST.ToString().Replace("Item", string.Empty) ?? "";
            // Only TaxSum is set here, from the relief amount vICMSDeson; base and rate keep their
            // initial values.
            TaxForIcms.TaxSum = icms.vICMSDeson.ParseDecimalXml();
        }

        private void GetIcms51By(global::Nf3e100.TNF3eInfNF3eNFdetDetDetItemImpostoICMS51 icms)
        {
            OrigemForIcms = "0";
            CstForIcms = icms.CST.ToString().Replace("Item", string.Empty) ?? "";
            TaxForIcms.TaxSum = icms.vICMSDeson.ParseDecimalXml();
        }

        private void GetIcms90By(global::Nf3e100.TNF3eInfNF3eNFdetDetDetItemImpostoICMS90 icms)
        {
            OrigemForIcms = "0";
            // Group 90 carries several CSTs, so the code is read from the enum name like groups 40
            // and 51, while the base, rate and value are parsed like group 00.
            CstForIcms = icms.CST.ToString().Replace("Item", string.Empty) ?? "";
            TaxForIcms.BaseSum = icms.vBC.ParseDecimalXml();
            TaxForIcms.TaxRate = icms.pICMS.ParseDecimalXml();
            TaxForIcms.TaxSum = icms.vICMS.ParseDecimalXml();
        }
    }
}
