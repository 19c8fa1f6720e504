/*
 * Maps one deserialized invoice-item tax element into the ERP's DocumentTaxAmount values and CST
 * strings. All the work happens eagerly in the constructor, which runs TryLetIcms and then
 * TryLetIpi. Each of these takes the first ICMS or IPI child from the element's Items list. It
 * then tries one `as` cast per known variant class and hands each match to a handler through
 * ExecuteIfNotNull. The handlers write into the shared TaxForIcms, TaxForIcmsSt, TaxForIpi,
 * CstForIcms and CstForIpi properties, so callers read these only after construction.
 */
namespace InvoiceOne.DI.Importers.Xmls
{
    using Nampula.DI.B1.Documents;
    using Nfe310;
    using System;
    using System.Linq;
    using TaxOne.Tipos;

    public class Nfe310DetImpostoXml : IXmlDetImposto
    {
        /// <summary>
        /// Source element kept only for the tag lookups in GetIcmsTag and GetIpiTag during
        /// construction.
        /// </summary>
        private readonly TNFeInfNFeDetImposto _detImposto;

        /// <summary>
        /// Passing null makes the first tag lookup throw, and so does a null Items list, because
        /// Enumerable.OfType rejects a null source.
        /// </summary>
        public Nfe310DetImpostoXml(TNFeInfNFeDetImposto nfeProc)
        {
            _detImposto = nfeProc;

            TryLetIcms();
            TryLetIpi();
        }

        /// <summary>
        /// Replaced with new instances in TryLetIcms before any tag check, so both are non-null
        /// after construction even when the element has no ICMS child; handlers that do not touch
        /// one leave it at its defaults.
        /// </summary>
        public DocumentTaxAmount TaxForIcms { get; private set; }
        public DocumentTaxAmount TaxForIcmsSt { get; private set; }

        public DocumentTaxAmount TaxForIpi { get; private set; }

        public decimal VFcpSt { get; private set; }

        /// <summary>
        /// Holds "origin.code" as built by GetCst, or the CST alone for IPI; stays null when no
        /// ICMS or IPI variant matched, and remains publicly settable after parsing.
        /// </summary>
        public string CstForIcms { get; set; }
        public string CstForIpi { get; set; }
        public string OrigemForIcms { get; set; }
        public string cClassTrib { get; set; }
        public string cClassTribReg { get; set; }

        /// <summary>
        /// TaxForIpi is created before the null check, so a missing IPI tag still yields an empty
        /// amount and a null CstForIpi.
        /// </summary>
        private void TryLetIpi()
        {
            var ipi = GetIpiTag();
            this.TaxForIpi = new DocumentTaxAmount();
            if (ipi == null) return;
            // Only a handler whose type Item casts to runs. A non-taxed IPI sets the CST alone,
            // while a taxed IPI also sets the tax sum.
            ExecuteIfNotNull(ipi.Item as TIpiIPINT, GetIpiBy);
            ExecuteIfNotNull(ipi.Item as TIpiIPITrib, GetIpiByTrib);
        }
        private void TryLetIcms()
        {
            var icms = GetIcmsTag();

            // Both amounts start fresh, so each handler fills only the fields its variant carries
            // and the rest keep DocumentTaxAmount defaults.
            this.TaxForIcms = new DocumentTaxAmount();
            this.TaxForIcmsSt = new DocumentTaxAmount();

            if (icms == null) return;


            // Each line casts the same Item object to a different variant class; a failed cast
            // yields null and ExecuteIfNotNull skips it, so only handlers whose class Item casts
            // to are called.
            ExecuteIfNotNull(icms.Item as TNFeInfNFeDetImpostoICMSICMS00, GetIcms00By);
            ExecuteIfNotNull(icms.Item as TNFeInfNFeDetImpostoICMSICMS10, SetIcms10By);
            ExecuteIfNotNull(icms.Item as TNFeInfNFeDetImpostoICMSICMS20, GetIcms20By);
            ExecuteIfNotNull(icms.Item as TNFeInfNFeDetImpostoICMSICMS30, GetIcms30By);
            ExecuteIfNotNull(icms.Item as TNFeInfNFeDetImpostoICMSICMS40, GetIcms40By);
            ExecuteIfNotNull(icms.Item as TNFeInfNFeDetImpostoICMSICMS51, GetIcms51By);
            ExecuteIfNotNull(icms.Item as TNFeInfNFeDetImpostoICMSICMS60, GetIcms60By);
            ExecuteIfNotNull(icms.Item as TNFeInfNFeDetImpostoICMSICMS70, GetIcms70By);
            ExecuteIfNotNull(icms.Item as TNFeInfNFeDetImpostoICMSICMS90, GetIcms90By);
            ExecuteIfNotNull(icms.Item as TNFeInfNFeDetImpostoICMSICMSPart, GetIcmsPartby);
            ExecuteIfNotNull(icms.Item as TNFeInfNFeDetImpostoICMSICMSSN101, GetIcms101By);
            ExecuteIfNotNull(icms.Item as TNFeInfNFeDetImpostoICMSICMSSN102, GetIcms102By);
            ExecuteIfNotNull(icms.Item as TNFeInfNFeDetImpostoICMSICMSSN201, GetIcms201By);
            ExecuteIfNotNull(icms.Item as TNFeInfNFeDetImpostoICMSICMSSN202, GetIcms202By);
            ExecuteIfNotNull(icms.Item as TNFeInfNFeDetImpostoICMSICMSSN500, GetIcms500By);
            ExecuteIfNotNull(icms.Item as TNFeInfNFeDetImpostoICMSICMSSN900, GetIcms900By);
            ExecuteIfNotNull(icms.Item as TNFeInfNFeDetImpostoICMSICMSST, GetIcmsStBy);
        }
        /// <summary>
        /// Copies only the CST and vIPI; the IPI base and rate of TaxForIpi are not filled here.
        /// </summary>
        private void GetIpiByTrib(TIpiIPITrib ipi)
        {
            SetIpiCst(ipi.CST);
            TaxForIpi.TaxSum = ipi.vIPI.ParseDecimalXml();
        }

        /// <summary>
        /// Returns null when Items holds no IPI entry, which TryLetIpi treats as "no IPI".
        /// </summary>
        private TIpi GetIpiTag()
        {
            return _detImposto.Items.OfType<TIpi>().FirstOrDefault();
        }

        private TNFeInfNFeDetImpostoICMS GetIcmsTag()
        {
            return _detImposto.Items.OfType<TNFeInfNFeDetImpostoICMS>().FirstOrDefault();
        }

        /// <summary>
        /// Generic guard that turns each failed `as` cast into a no-op, keeping the dispatch list
        /// in TryLetIcms one line per variant.
        /// </summary>
        private void ExecuteIfNotNull<TT>(TT detImpostoIcms, Action<TT> getIcmsBy) where TT : class
        {
            if (detImpostoIcms != null)
            {
                getIcmsBy(detImpostoIcms);
            }
        }

        /// <summary>
        /// A non-taxed IPI carries no amounts, so TaxForIpi keeps its empty defaults.
        /// </summary>
        private void GetIpiBy(TIpiIPINT ipi)
        {
            SetIpiCst(ipi.CST);
        }

        /// <summary>
        /// Plain ICMS: base, rate and tax go straight into TaxForIcms; TaxForIcmsSt stays empty.
        /// </summary>
        private void GetIcms00By(TNFeInfNFeDetImpostoICMSICMS00 icms)
        {
            SetIcmsCst(icms.orig, icms.CST);
            this.TaxForIcms.BaseSum = icms.vBC.ParseDecimalXml();
            this.TaxForIcms.TaxRate = icms.pICMS.ParseDecimalXml();
            this.TaxForIcms.TaxSum = icms.vICMS.ParseDecimalXml();
        }

        /// <summary>
        /// Fills both normal ICMS and ICMS ST. The margin (pMVAST) and ST base reduction (pRedBCST)
        /// are optional in the XML, so they are parsed only when present. The ST base, rate and
        /// value are parsed unconditionally.
        /// </summary>
        private void SetIcms10By(TNFeInfNFeDetImpostoICMSICMS10 icms)
        {
            SetIcmsCst(icms.orig, icms.CST);
            this.TaxForIcms.BaseSum = icms.vBC.ParseDecimalXml();
            this.TaxForIcms.TaxRate = icms.pICMS.ParseDecimalXml();
            this.TaxForIcms.TaxSum = icms.vICMS.ParseDecimalXml();
            // A blank or missing margin leaves U_Lucro at its default instead of being parsed.
            if (!string.IsNullOrWhiteSpace(icms.pMVAST))
            {
                this.TaxForIcmsSt.U_Lucro = icms.pMVAST.ParseDecimalXml();
            }
            if (!string.IsNullOrWhiteSpace(icms.pRedBCST))
            {
                this.TaxForIcmsSt.U_Reducao1 = icms.pRedBCST.ParseDecimalXml();
            }
            this.TaxForIcmsSt.BaseSum = icms.vBCST.ParseDecimalXml();
            this.TaxForIcmsSt.TaxRate = icms.pICMSST.ParseDecimalXml();
            this.TaxForIcmsSt.TaxSum = icms.vICMSST.ParseDecimalXml();
        }

        /// <summary>
        /// Unlike GetIcms900By, pRedBC is parsed here without a presence check.
        /// </summary>
        private void GetIcms20By(TNFeInfNFeDetImpostoICMSICMS20 icms)
        {
            SetIcmsCst(icms.orig, icms.CST);
            this.TaxForIcms.U_Reducao1 = icms.pRedBC.ParseDecimalXml();
            this.TaxForIcms.BaseSum = icms.vBC.ParseDecimalXml();
            this.TaxForIcms.TaxRate = icms.pICMS.ParseDecimalXml();
            this.TaxForIcms.TaxSum = icms.vICMS.ParseDecimalXml();

        }

        /// <summary>
        /// Variant with only ST data, so TaxForIcms keeps its defaults while TaxForIcmsSt gets
        /// margin, reduction, base, rate and value.
        /// </summary>
        private void GetIcms30By(TNFeInfNFeDetImpostoICMSICMS30 icmsSt)
        {
            SetIcmsCst(icmsSt.orig, icmsSt.CST);

            if (!string.IsNullOrWhiteSpace(icmsSt.pMVAST))
            {
                this.TaxForIcmsSt.U_Lucro = icmsSt.pMVAST.ParseDecimalXml();
            }

            if (!string.IsNullOrWhiteSpace(icmsSt.pRedBCST))
            {
                this.TaxForIcmsSt.U_Reducao1 = icmsSt.pRedBCST.ParseDecimalXml();
            }

            this.TaxForIcmsSt.BaseSum = icmsSt.vBCST.ParseDecimalXml();
            this.TaxForIcmsSt.TaxRate = icmsSt.pICMSST.ParseDecimalXml();
            this.TaxForIcmsSt.TaxSum = icmsSt.vICMSST.ParseDecimalXml();

        }


        /// <summary>
        /// No base or rate is read; the vICMSDeson amount is stored as the ICMS tax sum.
        /// </summary>
        private void GetIcms40By(TNFeInfNFeDetImpostoICMSICMS40 icms)
        {
            SetIcmsCst(icms.orig, icms.CST);
            this.TaxForIcms.TaxSum = icms.vICMSDeson.ParseDecimalXml();
        }

        private void GetIcms51By(TNFeInfNFeDetImpostoICMSICMS51 icms)
        {
            SetIcmsCst(icms.orig, icms.CST);
            this.TaxForIcms.U_Reducao1 = icms.pRedBC.ParseDecimalXml();
            this.TaxForIcms.BaseSum = icms.vBC.ParseDecimalXml();
            this.TaxForIcms.TaxRate = icms.pICMS.ParseDecimalXml();
            this.TaxForIcms.TaxSum = icms.vICMS.ParseDecimalXml();
        }

        /// <summary>
        /// Stores the retained ST base and value (vBCSTRet, vICMSSTRet) in TaxForIcmsSt; its rate
        /// is not set.
        /// </summary>
        private void GetIcms60By(TNFeInfNFeDetImpostoICMSICMS60 icms)
        {
            SetIcmsCst(icms.orig, icms.CST);
            this.TaxForIcmsSt.BaseSum = icms.vBCSTRet.ParseDecimalXml();
            this.TaxForIcmsSt.TaxSum = icms.vICMSSTRet.ParseDecimalXml();

        }

        private void GetIcms70By(TNFeInfNFeDetImpostoICMSICMS70 icms)
        {
            SetIcmsCst(icms.orig, icms.CST);
            this.TaxForIcms.BaseSum = icms.vBC.ParseDecimalXml();
            this.TaxForIcms.U_Reducao1 = icms.pRedBC.ParseDecimalXml();
            this.TaxForIcms.TaxRate = icms.pICMS.ParseDecimalXml();
            this.TaxForIcms.TaxSum = icms.vICMS.ParseDecimalXml();
            if (!string.IsNullOrWhiteSpace(icms.pMVAST))
            {
                this.TaxForIcmsSt.U_Lucro = icms.pMVAST.ParseDecimalXml();
            }
            if (!string.IsNullOrWhiteSpace(icms.pRedBCST))
            {
                this.TaxForIcmsSt.U_Reducao1 = icms.pRedBCST.ParseDecimalXml();
            }
            this.TaxForIcmsSt.BaseSum = icms.vBCST.ParseDecimalXml();
            this.TaxForIcmsSt.TaxRate = icms.pICMSST.ParseDecimalXml();
            this.TaxForIcmsSt.TaxSum = icms.vICMSST.ParseDecimalXml();
        }

        private void GetIcms90By(TNFeInfNFeDetImpostoICMSICMS90 icms)
        {
            SetIcmsCst(icms.orig, icms.CST);
            this.TaxForIcms.BaseSum = icms.vBC.ParseDecimalXml();
            this.TaxForIcms.TaxRate = icms.pICMS.ParseDecimalXml();
            this.TaxForIcms.TaxSum = icms.vICMS.ParseDecimalXml();
            if (!string.IsNullOrWhiteSpace(icms.pMVAST))
            {
                this.TaxForIcmsSt.U_Lucro = icms.pMVAST.ParseDecimalXml();
            }
            if (!string.IsNullOrWhiteSpace(icms.pRedBCST))
            {
                this.TaxForIcmsSt.U_Reducao1 = icms.pRedBCST.ParseDecimalXml();
            }
            this.TaxForIcmsSt.BaseSum = icms.vBCST.ParseDecimalXml();
            this.TaxForIcmsSt.TaxRate = icms.pICMSST.ParseDecimalXml();
            this.TaxForIcmsSt.TaxSum = icms.vICMSST.ParseDecimalXml();
        }

        private void GetIcmsPartby(TNFeInfNFeDetImpostoICMSICMSPart icms)
        {
            SetIcmsCst(icms.orig, icms.CST);
            this.TaxForIcms.BaseSum = icms.vBC.ParseDecimalXml();
            this.TaxForIcms.TaxRate = icms.pICMS.ParseDecimalXml();
            this.TaxForIcms.TaxSum = icms.vICMS.ParseDecimalXml();

            if (!string.IsNullOrWhiteSpace(icms.pMVAST))
            {
                this.TaxForIcmsSt.U_Lucro = icms.pMVAST.ParseDecimalXml();
            }
            if (!string.IsNullOrWhiteSpace(icms.pRedBCST))
            {
                this.TaxForIcmsSt.U_Reducao1 = icms.pRedBCST.ParseDecimalXml();
            }
            this.TaxForIcmsSt.BaseSum = icms.vBCST.ParseDecimalXml();
            this.TaxForIcmsSt.TaxRate = icms.pICMSST.ParseDecimalXml();
            this.TaxForIcmsSt.TaxSum = icms.vICMSST.ParseDecimalXml();

        }

        /// <summary>
        /// Simples Nacional variants pass CSOSN instead of CST. Here the credit rate and credit
        /// value are stored as the ICMS rate and sum.
        /// </summary>
        private void GetIcms101By(TNFeInfNFeDetImpostoICMSICMSSN101 icms)
        {
            SetIcmsCst(icms.orig, icms.CSOSN);
            this.TaxForIcms.TaxRate = icms.pCredSN.ParseDecimalXml();
            this.TaxForIcms.TaxSum = icms.vCredICMSSN.ParseDecimalXml();
        }

        private void GetIcms102By(TNFeInfNFeDetImpostoICMSICMSSN102 icms)
        {
            SetIcmsCst(icms.orig, icms.CSOSN);
        }
        /// <summary>
        /// Combines ST fields with the Simples Nacional credit, which goes into TaxForIcms after
        /// the ST amounts are filled.
        /// </summary>
        private void GetIcms201By(TNFeInfNFeDetImpostoICMSICMSSN201 icmsSt)
        {
            SetIcmsCst(icmsSt.orig, icmsSt.CSOSN);

            if (!string.IsNullOrWhiteSpace(icmsSt.pMVAST))
            {
                this.TaxForIcmsSt.U_Lucro = icmsSt.pMVAST.ParseDecimalXml();
            }

            if (!string.IsNullOrWhiteSpace(icmsSt.pRedBCST))
            {
                this.TaxForIcmsSt.U_Reducao1 = icmsSt.pRedBCST.ParseDecimalXml();
            }

            this.TaxForIcmsSt.BaseSum = icmsSt.vBCST.ParseDecimalXml();
            this.TaxForIcmsSt.TaxRate = icmsSt.pICMSST.ParseDecimalXml();
            this.TaxForIcmsSt.TaxSum = icmsSt.vICMSST.ParseDecimalXml();

            // Credit rate and value reuse the TaxRate and TaxSum slots of the normal ICMS amount.
            this.TaxForIcms.TaxRate = icmsSt.pCredSN.ParseDecimalXml();
            this.TaxForIcms.TaxSum = icmsSt.vCredICMSSN.ParseDecimalXml();
        }

        private void GetIcms202By(TNFeInfNFeDetImpostoICMSICMSSN202 icmsSt)
        {
            SetIcmsCst(icmsSt.orig, icmsSt.CSOSN);

            if (!string.IsNullOrWhiteSpace(icmsSt.pMVAST))
            {
                this.TaxForIcmsSt.U_Lucro = icmsSt.pMVAST.ParseDecimalXml();
            }
            if (!string.IsNullOrWhiteSpace(icmsSt.pRedBCST))
            {
                this.TaxForIcmsSt.U_Reducao1 = icmsSt.pRedBCST.ParseDecimalXml();
            }
            this.TaxForIcmsSt.BaseSum = icmsSt.vBCST.ParseDecimalXml();
            this.TaxForIcmsSt.TaxRate = icmsSt.pICMSST.ParseDecimalXml();
            this.TaxForIcmsSt.TaxSum = icmsSt.vICMSST.ParseDecimalXml();
        }

        /// <summary>
        /// Same mapping as GetIcms60By, but keyed by CSOSN: retained ST base and value only.
        /// </summary>
        private void GetIcms500By(TNFeInfNFeDetImpostoICMSICMSSN500 icmsSt)
        {
            SetIcmsCst(icmsSt.orig, icmsSt.CSOSN);
            this.TaxForIcmsSt.BaseSum = icmsSt.vBCSTRet.ParseDecimalXml();
            this.TaxForIcmsSt.TaxSum = icmsSt.vICMSSTRet.ParseDecimalXml();
        }

        /// <summary>
        /// Covers both normal and ST ICMS. Here the base reduction is optional, unlike GetIcms20By,
        /// GetIcms51By and GetIcms70By, which parse pRedBC unconditionally.
        /// </summary>
        private void GetIcms900By(TNFeInfNFeDetImpostoICMSICMSSN900 icms)
        {
            SetIcmsCst(icms.orig, icms.CSOSN);
            this.TaxForIcms.BaseSum = icms.vBC.ParseDecimalXml();
            // A blank pRedBC leaves U_Reducao1 at its default.
            if (!string.IsNullOrWhiteSpace(icms.pRedBC))
            {
                this.TaxForIcms.U_Reducao1 = icms.pRedBC.ParseDecimalXml();
            }

            this.TaxForIcms.TaxRate = icms.pICMS.ParseDecimalXml();
            this.TaxForIcms.TaxSum = icms.vICMS.ParseDecimalXml();


            if (!string.IsNullOrWhiteSpace(icms.pMVAST))
            {
                this.TaxForIcmsSt.U_Lucro = icms.pMVAST.ParseDecimalXml();
            }
            if (!string.IsNullOrWhiteSpace(icms.pRedBCST))
            {
                this.TaxForIcmsSt.U_Reducao1 = icms.pRedBCST.ParseDecimalXml();
            }
            this.TaxForIcmsSt.BaseSum = icms.vBCST.ParseDecimalXml();
            this.TaxForIcmsSt.TaxRate = icms.pICMSST.ParseDecimalXml();
            this.TaxForIcmsSt.TaxSum = icms.vICMSST.ParseDecimalXml();
        }

        /// <summary>
        /// Only the CST and origin are taken from this variant; both amounts keep their defaults.
        /// </summary>
        private void GetIcmsStBy(TNFeInfNFeDetImpostoICMSICMSST icms)
        {
            SetIcmsCst(icms.orig, icms.CST);
        }


        /// <summary>
        /// Takes object because CST and CSOSN are different types; both become text through
        /// ToString, so a null code would throw here.
        /// </summary>
        private void SetIcmsCst(Torig torig, object icmsCst)
        {
            this.CstForIcms = GetCst(torig.ToString(), icmsCst.ToString());
        }

        private void SetIpiCst(object ipiCst)
        {
            this.CstForIpi = GetIpiCst(ipiCst.ToString());
        }

        /// <summary>
        /// Returns the code text with every "Item" removed, e.g. a member named Item50 becomes
        /// "50"; the Format call adds nothing beyond that.
        /// </summary>
        private string GetIpiCst(string cstSuffix)
        {
            return string.Format("{0}", cstSuffix.Replace("Item", string.Empty));
        }

        /// <summary>
        /// Strips "Item" from both parts and joins them with a dot. For example, origin member
        /// Item0 and code member Item10 give "0.10", which is stored in CstForIcms.
        /// </summary>
        private string GetCst(string origin, string cstSuffix)
        {
            return string.Format("{0}.{1}", origin.Replace("Item", string.Empty), cstSuffix.Replace("Item", string.Empty));
        }

    }
}
