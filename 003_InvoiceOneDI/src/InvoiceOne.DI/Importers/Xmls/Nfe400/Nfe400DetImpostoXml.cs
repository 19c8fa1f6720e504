/*
 * Reads the ICMS and IPI groups of one NF-e 4.00 item into IXmlDetImposto. All the work happens
 * once in the constructor: TryLetIcms and then TryLetIpi create empty DocumentTaxAmount objects
 * and fill them from the first matching entry of Items. As a result, the three tax getters never
 * return null, even when a group or the whole imposto is missing. The ICMS switch dispatches on
 * the concrete variant class and routes its fields through SetIcmsCst, SetIcms and SetIcmsSt.
 * These helpers share the tax objects, the code strings and VFcpSt.
 */
using System;
using System.Linq;
using Nampula.DI.B1.Documents;
using Nfe400;
using TaxOne.Tipos;

namespace InvoiceOne.DI.Importers.Xmls.Nfe400
{
    // ICMS e IPI de um item de NF-e 4.00, lidos como o leitor da 3.10 faz, mais o FCP do ST (vFCPST).
    public class Nfe400DetImpostoXml : IXmlDetImposto
    {
        private readonly TNFeInfNFeDetImposto _detImposto;

        public Nfe400DetImpostoXml(TNFeInfNFeDetImposto detImposto)
        {
            _detImposto = detImposto;

            // The two readers write disjoint members, so swapping their order changes nothing.
            TryLetIcms();
            TryLetIpi();
        }

        public DocumentTaxAmount TaxForIcms { get; private set; }
        public DocumentTaxAmount TaxForIcmsSt { get; private set; }
        public DocumentTaxAmount TaxForIpi { get; private set; }
        public decimal VFcpSt { get; private set; }
        /// <summary>
        /// Public setters let callers overwrite the codes the constructor derived.
        /// </summary>
        public string CstForIcms { get; set; }
        public string CstForIpi { get; set; }
        public string OrigemForIcms { get; set; }
        public string cClassTrib { get; set; }
        public string cClassTribReg { get; set; }

        private void TryLetIpi()
        {
            // Created before the null check, so TaxForIpi is empty rather than null when no IPI
            // group exists.
            TaxForIpi = new DocumentTaxAmount();
            // Items mixes group types; OfType keeps the first TIpi and ignores any later one.
            var ipi = _detImposto?.Items?.OfType<TIpi>().FirstOrDefault();
            if (ipi == null) return;

            // IPINT yields only its CST; IPITrib adds vIPI as TaxSum while base and rate stay at
            // their defaults. Item is a single object, so at most one branch runs.
            if (ipi.Item is TIpiIPINT ipiNt)
            {
                SetIpiCst(ipiNt.CST);
            }

            if (ipi.Item is TIpiIPITrib ipiTrib)
            {
                SetIpiCst(ipiTrib.CST);
                TaxForIpi.TaxSum = ipiTrib.vIPI.ParseDecimalXml();
            }
        }

        private void TryLetIcms()
        {
            TaxForIcms = new DocumentTaxAmount();
            TaxForIcmsSt = new DocumentTaxAmount();
            var icms = _detImposto?.Items?.OfType<TNFeInfNFeDetImpostoICMS>().FirstOrDefault();
            if (icms == null) return;

            // An unlisted variant falls through, leaving empty tax objects and a null CstForIcms
            // and OrigemForIcms.
            switch (icms.Item)
            {
                case TNFeInfNFeDetImpostoICMSICMS00 i:
                    SetIcmsCst(i.orig, i.CST);
                    // ICMS00 passes null for pRedBC, so U_Reducao1 keeps its default; ICMSPart
                    // does the same.
                    SetIcms(null, i.vBC, i.pICMS, i.vICMS);
                    break;
                // ICMS02, 15, 53, 61, ST and SN102 record only origin and code here; none of their
                // amounts are copied.
                case TNFeInfNFeDetImpostoICMSICMS02 i:
                    SetIcmsCst(i.orig, i.CST);
                    break;
                case TNFeInfNFeDetImpostoICMSICMS10 i:
                    SetIcmsCst(i.orig, i.CST);
                    SetIcms(null, i.vBC, i.pICMS, i.vICMS);
                    SetIcmsSt(i.pMVAST, i.pRedBCST, i.vBCST, i.pICMSST, i.vICMSST, i.vFCPST);
                    break;
                case TNFeInfNFeDetImpostoICMSICMS15 i:
                    SetIcmsCst(i.orig, i.CST);
                    break;
                case TNFeInfNFeDetImpostoICMSICMS20 i:
                    SetIcmsCst(i.orig, i.CST);
                    SetIcms(i.pRedBC, i.vBC, i.pICMS, i.vICMS);
                    break;
                case TNFeInfNFeDetImpostoICMSICMS30 i:
                    SetIcmsCst(i.orig, i.CST);
                    SetIcmsSt(i.pMVAST, i.pRedBCST, i.vBCST, i.pICMSST, i.vICMSST, i.vFCPST);
                    break;
                case TNFeInfNFeDetImpostoICMSICMS40 i:
                    SetIcmsCst(i.orig, i.CST);
                    // ICMS40 puts vICMSDeson into TaxForIcms.TaxSum, leaving base and rate at
                    // their defaults.
                    TaxForIcms.TaxSum = i.vICMSDeson.ParseDecimalXml();
                    break;
                case TNFeInfNFeDetImpostoICMSICMS51 i:
                    SetIcmsCst(i.orig, i.CST);
                    SetIcms(i.pRedBC, i.vBC, i.pICMS, i.vICMS);
                    break;
                case TNFeInfNFeDetImpostoICMSICMS53 i:
                    SetIcmsCst(i.orig, i.CST);
                    break;
                case TNFeInfNFeDetImpostoICMSICMS60 i:
                    SetIcmsCst(i.orig, i.CST);
                    // ICMS60, like SN500 below, carries only retained-ST amounts, stored as the ST
                    // base and sum with no rate.
                    TaxForIcmsSt.BaseSum = i.vBCSTRet.ParseDecimalXml();
                    TaxForIcmsSt.TaxSum = i.vICMSSTRet.ParseDecimalXml();
                    break;
                case TNFeInfNFeDetImpostoICMSICMS61 i:
                    SetIcmsCst(i.orig, i.CST);
                    break;
                case TNFeInfNFeDetImpostoICMSICMS70 i:
                    SetIcmsCst(i.orig, i.CST);
                    SetIcms(i.pRedBC, i.vBC, i.pICMS, i.vICMS);
                    SetIcmsSt(i.pMVAST, i.pRedBCST, i.vBCST, i.pICMSST, i.vICMSST, i.vFCPST);
                    break;
                case TNFeInfNFeDetImpostoICMSICMS90 i:
                    SetIcmsCst(i.orig, i.CST);
                    SetIcms(i.pRedBC, i.vBC, i.pICMS, i.vICMS);
                    SetIcmsSt(i.pMVAST, i.pRedBCST, i.vBCST, i.pICMSST, i.vICMSST, i.vFCPST);
                    break;
                case TNFeInfNFeDetImpostoICMSICMSPart i:
                    SetIcmsCst(i.orig, i.CST);
                    SetIcms(null, i.vBC, i.pICMS, i.vICMS);
                    SetIcmsSt(i.pMVAST, i.pRedBCST, i.vBCST, i.pICMSST, i.vICMSST, i.vFCPST);
                    break;
                case TNFeInfNFeDetImpostoICMSICMSST i:
                    SetIcmsCst(i.orig, i.CST);
                    break;
                case TNFeInfNFeDetImpostoICMSICMSSN101 i:
                    // Simples Nacional variants pass CSOSN where the others pass CST; CstForIcms
                    // joins origin and code in the same way.
                    SetIcmsCst(i.orig, i.CSOSN);
                    // The SN credit rate and value go into TaxForIcms as TaxRate and TaxSum; no
                    // base is set.
                    TaxForIcms.TaxRate = i.pCredSN.ParseDecimalXml();
                    TaxForIcms.TaxSum = i.vCredICMSSN.ParseDecimalXml();
                    break;
                case TNFeInfNFeDetImpostoICMSICMSSN102 i:
                    SetIcmsCst(i.orig, i.CSOSN);
                    break;
                case TNFeInfNFeDetImpostoICMSICMSSN201 i:
                    SetIcmsCst(i.orig, i.CSOSN);
                    SetIcmsSt(i.pMVAST, i.pRedBCST, i.vBCST, i.pICMSST, i.vICMSST, i.vFCPST);
                    TaxForIcms.TaxRate = i.pCredSN.ParseDecimalXml();
                    TaxForIcms.TaxSum = i.vCredICMSSN.ParseDecimalXml();
                    break;
                case TNFeInfNFeDetImpostoICMSICMSSN202 i:
                    SetIcmsCst(i.orig, i.CSOSN);
                    SetIcmsSt(i.pMVAST, i.pRedBCST, i.vBCST, i.pICMSST, i.vICMSST, i.vFCPST);
                    break;
                case TNFeInfNFeDetImpostoICMSICMSSN500 i:
                    SetIcmsCst(i.orig, i.CSOSN);
                    TaxForIcmsSt.BaseSum = i.vBCSTRet.ParseDecimalXml();
                    TaxForIcmsSt.TaxSum = i.vICMSSTRet.ParseDecimalXml();
                    break;
                case TNFeInfNFeDetImpostoICMSICMSSN900 i:
                    SetIcmsCst(i.orig, i.CSOSN);
                    SetIcms(i.pRedBC, i.vBC, i.pICMS, i.vICMS);
                    SetIcmsSt(i.pMVAST, i.pRedBCST, i.vBCST, i.pICMSST, i.vICMSST, i.vFCPST);
                    break;
            }
        }

        private void SetIcms(string pRedBC, string vBC, string pICMS, string vICMS)
        {
            // A blank or null pRedBC skips the assignment, so U_Reducao1 keeps the value from new
            // DocumentTaxAmount.
            if (!string.IsNullOrWhiteSpace(pRedBC))
            {
                TaxForIcms.U_Reducao1 = pRedBC.ParseDecimalXml();
            }

            // vBC, pICMS and vICMS are parsed unconditionally, whatever ParseDecimalXml makes of
            // missing text.
            TaxForIcms.BaseSum = vBC.ParseDecimalXml();
            TaxForIcms.TaxRate = pICMS.ParseDecimalXml();
            TaxForIcms.TaxSum = vICMS.ParseDecimalXml();
        }

        private void SetIcmsSt(string pMVAST, string pRedBCST, string vBCST, string pICMSST, string vICMSST, string vFCPST)
        {
            // pMVAST and pRedBCST are applied only when non-blank; base, rate, sum and FCP are
            // always parsed.
            if (!string.IsNullOrWhiteSpace(pMVAST))
            {
                TaxForIcmsSt.U_Lucro = pMVAST.ParseDecimalXml();
            }

            if (!string.IsNullOrWhiteSpace(pRedBCST))
            {
                TaxForIcmsSt.U_Reducao1 = pRedBCST.ParseDecimalXml();
            }

            TaxForIcmsSt.BaseSum = vBCST.ParseDecimalXml();
            TaxForIcmsSt.TaxRate = pICMSST.ParseDecimalXml();
            TaxForIcmsSt.TaxSum = vICMSST.ParseDecimalXml();
            // Each SetIcmsSt call overwrites VFcpSt; only one variant runs per item, so it holds
            // that variant's vFCPST, or 0 when no ST variant matched.
            VFcpSt = vFCPST.ParseDecimalXml();
        }

        private void SetIcmsCst(Torig orig, Enum icmsCst)
        {
            // Example: if ParseEnumToString yields "0" for orig and "00" for the CST,
            // OrigemForIcms is "0" and CstForIcms is "0.00".
            OrigemForIcms = orig.ParseEnumToString();
            CstForIcms = string.Format("{0}.{1}", OrigemForIcms, icmsCst.ParseEnumToString());
        }

        private void SetIpiCst(Enum ipiCst)
        {
            // Only the code is stored here; TaxForIpi is filled separately in TryLetIpi.
            CstForIpi = ipiCst.ParseEnumToString();
        }
    }
}
