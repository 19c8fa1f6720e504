/*
 * Reads one item's tax block from a parsed Nfe200 document and exposes it as three
 * DocumentTaxAmount results (ICMS, ICMS ST and IPI) plus CST strings. All the work runs once from
 * the constructor. TryLetIcms takes the first ICMS and IPI elements from the block's Items, and
 * the runtime type of each element's Item decides which handler fills the amounts. Handlers write
 * only the fields their variant carries, so every other field stays at the DocumentTaxAmount
 * default. CST strings are built from enum value names with the text "Item" removed.
 */
using Nampula.DI.B1.Documents;
using System;
using System.Linq;
using TaxOne.Tipos;


namespace InvoiceOne.DI.Importers.Xmls
{
    public class Nfe200DetImpostoXml : IXmlDetImposto
    {
        /// <summary>
        /// Read only by the tag lookups, which run during construction.
        /// </summary>
        private readonly global::Nfe200.ProcNfe.TNFeInfNFeDetImposto _detImposto;
        public Nfe200DetImpostoXml(global::Nfe200.ProcNfe.TNFeInfNFeDetImposto nfeProc)
        {
            _detImposto = nfeProc;

            // Results are computed eagerly, so the tax amount properties are final and non-null
            // once the constructor returns. A null Items collection on the block makes the Linq
            // OfType lookups throw ArgumentNullException here.
            TryLetIcms();
        }

        public DocumentTaxAmount TaxForIcms { get; private set; }

        public DocumentTaxAmount TaxForIcmsSt { get; private set; }

        public DocumentTaxAmount TaxForIpi { get; private set; }

        public decimal VFcpSt { get; private set; }
        /// <summary>
        /// Set by SetIcmsCst in the "origin.CST" form, or left null when no ICMS variant matched.
        /// </summary>
        public string CstForIcms { get; set; }
        /// <summary>
        /// Set only when an IPI element with a non-taxed or taxed variant is present; otherwise it
        /// stays null.
        /// </summary>
        public string CstForIpi { get; set; }
        public string OrigemForIcms { get; set; }
        public string cClassTrib { get; set; }
        public string cClassTribReg { get; set; }

        private void TryLetIcms()
        {
            // A missing ICMS element is replaced by a fresh instance, so the chain below needs no
            // separate null check; with no Item set on it, no handler matches.
            var icms = GetIcmsTag() ?? new global::Nfe200.ProcNfe.TNFeInfNFeDetImpostoICMS();
            var ipi = GetIpiTag();

            // All three amounts are created before the early return, so callers get non-null
            // objects even when a tag is absent. Handlers mutate these shared instances rather
            // than replacing them.
            TaxForIcms = new DocumentTaxAmount();
            TaxForIcmsSt = new DocumentTaxAmount();
            TaxForIpi = new DocumentTaxAmount();

            // Each line tries one concrete variant with an as cast. A handler runs only when its
            // type matches icms.Item, and the others receive null and are skipped. Supporting
            // another variant means adding a line here and a handler below.
            ExecuteIfNotNull(icms.Item as global::Nfe200.ProcNfe.TNFeInfNFeDetImpostoICMSICMS00, GetIcms00By);
            ExecuteIfNotNull(icms.Item as global::Nfe200.ProcNfe.TNFeInfNFeDetImpostoICMSICMS10, SetIcms10By);
            ExecuteIfNotNull(icms.Item as global::Nfe200.ProcNfe.TNFeInfNFeDetImpostoICMSICMS20, GetIcms20By);
            ExecuteIfNotNull(icms.Item as global::Nfe200.ProcNfe.TNFeInfNFeDetImpostoICMSICMS30, GetIcms30By);
            ExecuteIfNotNull(icms.Item as global::Nfe200.ProcNfe.TNFeInfNFeDetImpostoICMSICMS40, GetIcms40By);
            ExecuteIfNotNull(icms.Item as global::Nfe200.ProcNfe.TNFeInfNFeDetImpostoICMSICMS51, GetIcms51By);
            ExecuteIfNotNull(icms.Item as global::Nfe200.ProcNfe.TNFeInfNFeDetImpostoICMSICMS60, GetIcms60By);
            ExecuteIfNotNull(icms.Item as global::Nfe200.ProcNfe.TNFeInfNFeDetImpostoICMSICMS70, GetIcms70By);
            ExecuteIfNotNull(icms.Item as global::Nfe200.ProcNfe.TNFeInfNFeDetImpostoICMSICMS90, GetIcms90By);
            ExecuteIfNotNull(icms.Item as global::Nfe200.ProcNfe.TNFeInfNFeDetImpostoICMSICMSPart, GetIcmsPartby);
            ExecuteIfNotNull(icms.Item as global::Nfe200.ProcNfe.TNFeInfNFeDetImpostoICMSICMSSN101, GetIcms101By);
            ExecuteIfNotNull(icms.Item as global::Nfe200.ProcNfe.TNFeInfNFeDetImpostoICMSICMSSN102, GetIcms102By);
            ExecuteIfNotNull(icms.Item as global::Nfe200.ProcNfe.TNFeInfNFeDetImpostoICMSICMSSN201, GetIcms201By);
            ExecuteIfNotNull(icms.Item as global::Nfe200.ProcNfe.TNFeInfNFeDetImpostoICMSICMSSN202, GetIcms202By);
            ExecuteIfNotNull(icms.Item as global::Nfe200.ProcNfe.TNFeInfNFeDetImpostoICMSICMSSN500, GetIcms500By);
            ExecuteIfNotNull(icms.Item as global::Nfe200.ProcNfe.TNFeInfNFeDetImpostoICMSICMSSN900, GetIcms900By);
            ExecuteIfNotNull(icms.Item as global::Nfe200.ProcNfe.TNFeInfNFeDetImpostoICMSICMSST, GetIcmsStBy);

            // IPI is optional; without it TaxForIpi stays a default amount and CstForIpi stays
            // null.
            if (ipi == null)
                return;

            // The non-taxed variant records only the CST. The taxed variant also fills TaxSum from
            // vIPI and leaves base and rate at their defaults.
            ExecuteIfNotNull(ipi.Item as global::Nfe200.ProcNfe.TNFeInfNFeDetImpostoIPIIPINT, GetIpiBy);
            ExecuteIfNotNull(ipi.Item as global::Nfe200.ProcNfe.TNFeInfNFeDetImpostoIPIIPITrib, GetIpiByTrib);
        }

        private void GetIpiByTrib(global::Nfe200.ProcNfe.TNFeInfNFeDetImpostoIPIIPITrib ipi)
        {
            SetIpiCst(ipi.CST);
            TaxForIpi.TaxSum = ipi.vIPI.ParseDecimalXml();
        }

        private global::Nfe200.ProcNfe.TNFeInfNFeDetImpostoIPI GetIpiTag()
        {
            // Only the first IPI element is used, and any further ones are ignored; GetIcmsTag
            // does the same for ICMS.
            return _detImposto.Items.OfType<global::Nfe200.ProcNfe.TNFeInfNFeDetImpostoIPI>().FirstOrDefault();
        }

        private global::Nfe200.ProcNfe.TNFeInfNFeDetImpostoICMS GetIcmsTag()
        {
            return _detImposto.Items.OfType<global::Nfe200.ProcNfe.TNFeInfNFeDetImpostoICMS>().FirstOrDefault();
        }

        /// <summary>
        /// Bridges the nullable as cast to a typed handler. A null argument means the variant did
        /// not match, and it is skipped silently.
        /// </summary>
        private void ExecuteIfNotNull<TT>(TT detImpostoIcms, Action<TT> getIcmsBy) where TT : class
        {
            if (detImpostoIcms == null)
                return;
            getIcmsBy(detImpostoIcms);
        }

        private void GetIpiBy(global::Nfe200.ProcNfe.TNFeInfNFeDetImpostoIPIIPINT ipi)
        {
            SetIpiCst(ipi.CST);
        }

        private void GetIcms00By(global::Nfe200.ProcNfe.TNFeInfNFeDetImpostoICMSICMS00 icms)
        {
            SetIcmsCst(icms.orig, icms.CST);
            TaxForIcms.BaseSum = icms.vBC.ParseDecimalXml();
            TaxForIcms.TaxRate = icms.pICMS.ParseDecimalXml();
            TaxForIcms.TaxSum = icms.vICMS.ParseDecimalXml();
        }

        /// <summary>
        /// Fills both amounts: first the plain ICMS base, rate and sum, then the ST values. pMVAST
        /// and pRedBCST are optional, so they are parsed only when non-blank; otherwise U_Lucro and
        /// U_Reducao1 keep their defaults. The ST base, rate and sum are always parsed.
        /// </summary>
        private void SetIcms10By(global::Nfe200.ProcNfe.TNFeInfNFeDetImpostoICMSICMS10 icms)
        {
            SetIcmsCst(icms.orig, icms.CST);
            TaxForIcms.BaseSum = icms.vBC.ParseDecimalXml();
            TaxForIcms.TaxRate = icms.pICMS.ParseDecimalXml();
            TaxForIcms.TaxSum = icms.vICMS.ParseDecimalXml();

            if (!string.IsNullOrWhiteSpace(icms.pMVAST))
                TaxForIcmsSt.U_Lucro = icms.pMVAST.ParseDecimalXml();
            
            if (!string.IsNullOrWhiteSpace(icms.pRedBCST))
                TaxForIcmsSt.U_Reducao1 = icms.pRedBCST.ParseDecimalXml();
            TaxForIcmsSt.BaseSum = icms.vBCST.ParseDecimalXml();
            TaxForIcmsSt.TaxRate = icms.pICMSST.ParseDecimalXml();
            TaxForIcmsSt.TaxSum = icms.vICMSST.ParseDecimalXml();
        }

        private void GetIcms20By(global::Nfe200.ProcNfe.TNFeInfNFeDetImpostoICMSICMS20 icms)
        {
            SetIcmsCst(icms.orig, icms.CST);
            // This variant carries a base reduction, stored as U_Reducao1 on the ICMS amount and
            // parsed without a blank check.
            TaxForIcms.U_Reducao1 = icms.pRedBC.ParseDecimalXml();
            TaxForIcms.BaseSum = icms.vBC.ParseDecimalXml();
            TaxForIcms.TaxRate = icms.pICMS.ParseDecimalXml();
            TaxForIcms.TaxSum = icms.vICMS.ParseDecimalXml();
        }

        /// <summary>
        /// Only ST values are read here, so TaxForIcms stays a default amount and only the CST
        /// string is set.
        /// </summary>
        private void GetIcms30By(global::Nfe200.ProcNfe.TNFeInfNFeDetImpostoICMSICMS30 icmsSt)
        {
            SetIcmsCst(icmsSt.orig, icmsSt.CST);

            if (!string.IsNullOrWhiteSpace(icmsSt.pMVAST))
                TaxForIcmsSt.U_Lucro = icmsSt.pMVAST.ParseDecimalXml();
            if (!string.IsNullOrWhiteSpace(icmsSt.pRedBCST))
                TaxForIcmsSt.U_Reducao1 = icmsSt.pRedBCST.ParseDecimalXml();
            
            TaxForIcmsSt.BaseSum = icmsSt.vBCST.ParseDecimalXml();
            TaxForIcmsSt.TaxRate = icmsSt.pICMSST.ParseDecimalXml();
            TaxForIcmsSt.TaxSum = icmsSt.vICMSST.ParseDecimalXml();
        }

        private void GetIcms40By(global::Nfe200.ProcNfe.TNFeInfNFeDetImpostoICMSICMS40 icms)
        {
            SetIcmsCst(icms.orig, icms.CST);
            // Only the tax sum is taken; base and rate stay at their defaults.
            TaxForIcms.TaxSum = icms.vICMS.ParseDecimalXml();
        }

        private void GetIcms51By(global::Nfe200.ProcNfe.TNFeInfNFeDetImpostoICMSICMS51 icms)
        {
            SetIcmsCst(icms.orig, icms.CST);
            TaxForIcms.U_Reducao1 = icms.pRedBC.ParseDecimalXml();
            TaxForIcms.BaseSum = icms.vBC.ParseDecimalXml();
            TaxForIcms.TaxRate = icms.pICMS.ParseDecimalXml();
            TaxForIcms.TaxSum = icms.vICMS.ParseDecimalXml();
        }

        private void GetIcms60By(global::Nfe200.ProcNfe.TNFeInfNFeDetImpostoICMSICMS60 icms)
        {
            // Retained-ST values fill the ST base and sum. No rate is read, so TaxRate keeps its
            // default.
            SetIcmsCst(icms.orig, icms.CST);
            TaxForIcmsSt.BaseSum = icms.vBCSTRet.ParseDecimalXml();
            TaxForIcmsSt.TaxSum = icms.vICMSSTRet.ParseDecimalXml();
        }

        private void GetIcms70By(global::Nfe200.ProcNfe.TNFeInfNFeDetImpostoICMSICMS70 icms)
        {
            SetIcmsCst(icms.orig, icms.CST);
            TaxForIcms.BaseSum = icms.vBC.ParseDecimalXml();
            TaxForIcms.U_Reducao1 = icms.pRedBC.ParseDecimalXml();
            TaxForIcms.TaxRate = icms.pICMS.ParseDecimalXml();
            TaxForIcms.TaxSum = icms.vICMS.ParseDecimalXml();

            if (!string.IsNullOrWhiteSpace(icms.pMVAST))
                TaxForIcmsSt.U_Lucro = icms.pMVAST.ParseDecimalXml();
            if (!string.IsNullOrWhiteSpace(icms.pRedBCST))
                TaxForIcmsSt.U_Reducao1 = icms.pRedBCST.ParseDecimalXml();
            TaxForIcmsSt.BaseSum = icms.vBCST.ParseDecimalXml();
            TaxForIcmsSt.TaxRate = icms.pICMSST.ParseDecimalXml();
            TaxForIcmsSt.TaxSum = icms.vICMSST.ParseDecimalXml();
        }

        private void GetIcms90By(global::Nfe200.ProcNfe.TNFeInfNFeDetImpostoICMSICMS90 icms)
        {
            SetIcmsCst(icms.orig, icms.CST);
            TaxForIcms.BaseSum = icms.vBC.ParseDecimalXml();
            TaxForIcms.TaxRate = icms.pICMS.ParseDecimalXml();
            TaxForIcms.TaxSum = icms.vICMS.ParseDecimalXml();
            
            if (!string.IsNullOrWhiteSpace(icms.pMVAST))
                TaxForIcmsSt.U_Lucro = icms.pMVAST.ParseDecimalXml();
            if (!string.IsNullOrWhiteSpace(icms.pRedBCST))
                TaxForIcmsSt.U_Reducao1 = icms.pRedBCST.ParseDecimalXml();
            TaxForIcmsSt.BaseSum = icms.vBCST.ParseDecimalXml();
            TaxForIcmsSt.TaxRate = icms.pICMSST.ParseDecimalXml();
            TaxForIcmsSt.TaxSum = icms.vICMSST.ParseDecimalXml();
        }

        private void GetIcmsPartby(global::Nfe200.ProcNfe.TNFeInfNFeDetImpostoICMSICMSPart icms)
        {
            SetIcmsCst(icms.orig, icms.CST);
            TaxForIcms.BaseSum = icms.vBC.ParseDecimalXml();
            TaxForIcms.TaxRate = icms.pICMS.ParseDecimalXml();
            TaxForIcms.TaxSum = icms.vICMS.ParseDecimalXml();
            
            if (!string.IsNullOrWhiteSpace(icms.pMVAST))
                TaxForIcmsSt.U_Lucro = icms.pMVAST.ParseDecimalXml();
            if (!string.IsNullOrWhiteSpace(icms.pRedBCST))
                TaxForIcmsSt.U_Reducao1 = icms.pRedBCST.ParseDecimalXml();
            
            TaxForIcmsSt.BaseSum = icms.vBCST.ParseDecimalXml();
            TaxForIcmsSt.TaxRate = icms.pICMSST.ParseDecimalXml();
            TaxForIcmsSt.TaxSum = icms.vICMSST.ParseDecimalXml();
        }

        /// <summary>
        /// The credit rate pCredSN and credit value vCredICMSSN go into the ICMS TaxRate and TaxSum
        /// slots, and the CSOSN code takes the place of CST in the CST string.
        /// </summary>
        private void GetIcms101By(global::Nfe200.ProcNfe.TNFeInfNFeDetImpostoICMSICMSSN101 icms)
        {
            SetIcmsCst(icms.orig, icms.CSOSN);
            TaxForIcms.TaxRate = icms.pCredSN.ParseDecimalXml();
            TaxForIcms.TaxSum = icms.vCredICMSSN.ParseDecimalXml();
        }

        /// <summary>
        /// Records only the origin and CSOSN; no amounts are read.
        /// </summary>
        private void GetIcms102By(global::Nfe200.ProcNfe.TNFeInfNFeDetImpostoICMSICMSSN102 icms)
        {
            SetIcmsCst(icms.orig, icms.CSOSN);
        }

        private void GetIcms201By(global::Nfe200.ProcNfe.TNFeInfNFeDetImpostoICMSICMSSN201 icmsSt)
        {
            SetIcmsCst(icmsSt.orig, icmsSt.CSOSN);
            if (!string.IsNullOrWhiteSpace(icmsSt.pMVAST))
                TaxForIcmsSt.U_Lucro = icmsSt.pMVAST.ParseDecimalXml();
            if (!string.IsNullOrWhiteSpace(icmsSt.pRedBCST))
                TaxForIcmsSt.U_Reducao1 = icmsSt.pRedBCST.ParseDecimalXml();
            TaxForIcmsSt.BaseSum = icmsSt.vBCST.ParseDecimalXml();
            TaxForIcmsSt.TaxRate = icmsSt.pICMSST.ParseDecimalXml();
            TaxForIcmsSt.TaxSum = icmsSt.vICMSST.ParseDecimalXml();
            // After the ST values, the credit fields go to TaxForIcms as in GetIcms101By, so this
            // variant fills both amounts.
            TaxForIcms.TaxRate = icmsSt.pCredSN.ParseDecimalXml();
            TaxForIcms.TaxSum = icmsSt.vCredICMSSN.ParseDecimalXml();
        }

        private void GetIcms202By(global::Nfe200.ProcNfe.TNFeInfNFeDetImpostoICMSICMSSN202 icmsSt)
        {
            SetIcmsCst(icmsSt.orig, icmsSt.CSOSN);
            if (!string.IsNullOrWhiteSpace(icmsSt.pMVAST))
                TaxForIcmsSt.U_Lucro = icmsSt.pMVAST.ParseDecimalXml();
            if (!string.IsNullOrWhiteSpace(icmsSt.pRedBCST))
                TaxForIcmsSt.U_Reducao1 = icmsSt.pRedBCST.ParseDecimalXml();
            TaxForIcmsSt.BaseSum = icmsSt.vBCST.ParseDecimalXml();
            TaxForIcmsSt.TaxRate = icmsSt.pICMSST.ParseDecimalXml();
            TaxForIcmsSt.TaxSum = icmsSt.vICMSST.ParseDecimalXml();
        }

        private void GetIcms500By(global::Nfe200.ProcNfe.TNFeInfNFeDetImpostoICMSICMSSN500 icmsSt)
        {
            // As in GetIcms60By, the retained-ST base and sum fill TaxForIcmsSt and no rate is
            // read.
            SetIcmsCst(icmsSt.orig, icmsSt.CSOSN);
            TaxForIcmsSt.BaseSum = icmsSt.vBCSTRet.ParseDecimalXml();
            TaxForIcmsSt.TaxSum = icmsSt.vICMSSTRet.ParseDecimalXml();
        }

        private void GetIcms900By(global::Nfe200.ProcNfe.TNFeInfNFeDetImpostoICMSICMSSN900 icms)
        {
            SetIcmsCst(icms.orig, icms.CSOSN);
            TaxForIcms.BaseSum = icms.vBC.ParseDecimalXml();
            // Unlike the 20, 51 and 70 handlers, this handler treats the base reduction as
            // optional and parses it only when non-blank.
            if (!string.IsNullOrWhiteSpace(icms.pRedBC))
                TaxForIcms.U_Reducao1 = icms.pRedBC.ParseDecimalXml();
            TaxForIcms.TaxRate = icms.pICMS.ParseDecimalXml();
            TaxForIcms.TaxSum = icms.vICMS.ParseDecimalXml();
            if (!string.IsNullOrWhiteSpace(icms.pMVAST))
                TaxForIcmsSt.U_Lucro = icms.pMVAST.ParseDecimalXml();
            if (!string.IsNullOrWhiteSpace(icms.pRedBCST))
                TaxForIcmsSt.U_Reducao1 = icms.pRedBCST.ParseDecimalXml();
            TaxForIcmsSt.BaseSum = icms.vBCST.ParseDecimalXml();
            TaxForIcmsSt.TaxRate = icms.pICMSST.ParseDecimalXml();
            TaxForIcmsSt.TaxSum = icms.vICMSST.ParseDecimalXml();
        }

        /// <summary>
        /// Records only the origin and CST; no amounts are copied.
        /// </summary>
        private void GetIcmsStBy(global::Nfe200.ProcNfe.TNFeInfNFeDetImpostoICMSICMSST icms)
        {
            SetIcmsCst(icms.orig, icms.CST);
        }

        /// <summary>
        /// icmsCst is typed object so that both the CST and the CSOSN fields of the various variant
        /// classes can be passed in. Both values go through ToString, and the resulting names are
        /// expected to contain "Item".
        /// </summary>
        private void SetIcmsCst(global::Nfe200.ProcNfe.Torig torig, object icmsCst)
        {
            CstForIcms = GetCst(torig.ToString(), icmsCst.ToString());
        }

        private void SetIpiCst(object ipiCst)
        {
            CstForIpi = GetIpiCst(ipiCst.ToString());
        }

        /// <summary>
        /// Removes every occurrence of "Item" from the value name, so a name such as Item50 gives
        /// 50. The interpolation adds nothing beyond the string itself.
        /// </summary>
        private string GetIpiCst(string cstSuffix)
        {
            return $"{cstSuffix.Replace("Item", string.Empty)}";
        }

        /// <summary>
        /// Joins origin and CST with a dot after removing "Item" from both. For example, origin
        /// Item0 with CST Item00 gives 0.00, and origin Item2 with CSOSN Item101 gives 2.101.
        /// Replace removes the text anywhere in the name, not only at the start.
        /// </summary>
        private string GetCst(string origin, string cstSuffix)
        {
            return $"{origin.Replace("Item", string.Empty)}.{cstSuffix.Replace("Item", string.Empty)}";
        }
    }
}
