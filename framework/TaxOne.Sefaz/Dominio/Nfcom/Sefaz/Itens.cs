// Dados de impressão dos itens da NFCom (det): serviço, impostos, processo relacionado e ressarcimento, e os totais.
namespace TaxOne.Dominio.Nfcom.Sefaz
{
    /// <summary>
    /// One entry of InfNFCom.det. Amounts throughout this file are strings holding text ready for
    /// printing, while codes and indicators are int.
    /// </summary>
    public class Det
    {
        public string nItem { get; set; }
        /// <summary>
        /// chNFComAnt and nItemAnt point to an item of an earlier NFCom, and
        /// indNFComAntPapelFatCentral qualifies that reference.
        /// </summary>
        public string chNFComAnt { get; set; }
        public string nItemAnt { get; set; }
        public string indNFComAntPapelFatCentral { get; set; }
        public Prod prod { get; set; }
        public Imposto imposto { get; set; }
        public GProcRef gProcRef { get; set; }
        public GRessarc gRessarc { get; set; }
        public string infAdProd { get; set; }
    }

    /// <summary>
    /// uMed and indDevolucao are int codes, and quantity and values are printable text.
    /// </summary>
    public class Prod
    {
        public string cProd { get; set; }
        public string xProd { get; set; }
        public string cClass { get; set; }
        public string CFOP { get; set; }
        public string CNPJLD { get; set; }
        public int uMed { get; set; }
        public string qFaturada { get; set; }
        public string vItem { get; set; }
        public string vDesc { get; set; }
        public string vOutro { get; set; }
        public string vProd { get; set; }
        public string dExpiracao { get; set; }
        public int indDevolucao { get; set; }
    }

    /// <summary>
    /// Repeats the item's value fields and adds the tax amounts of the referenced process, whose
    /// type and number sit in gProc.
    /// </summary>
    public class GProcRef
    {
        public string vItem { get; set; }
        public string qFaturada { get; set; }
        public string vProd { get; set; }
        public string vDesc { get; set; }
        public string vOutro { get; set; }
        public int indDevolucao { get; set; }
        public string vBC { get; set; }
        public string pICMS { get; set; }
        public string vICMS { get; set; }
        public string vPIS { get; set; }
        public string vCOFINS { get; set; }
        public string vFCP { get; set; }
        public GProc gProc { get; set; }
    }

    public class GProc
    {
        /// <summary>
        /// Kept as an int code, and nProcesso is the process number as text.
        /// </summary>
        public int tpProc { get; set; }
        public string nProcesso { get; set; }
    }

    /// <summary>
    /// dRef is the raw XML date and can be shown with ToDatePtBr as dd/MM/yyyy.
    /// </summary>
    public class GRessarc
    {
        public int tpRessarc { get; set; }
        public string dRef { get; set; }
        public string nProcesso { get; set; }
        public string nProtReclama { get; set; }
        public string xObs { get; set; }
    }

    /// <summary>
    /// Each ICMS situation is a separate property, and nothing here stops more than one of them
    /// from being set. PIS, COFINS, FUST, FUNTTEL and the withholdings sit alongside.
    /// </summary>
    public class Imposto
    {
        public Icms00 ICMS00 { get; set; }
        public Icms20 ICMS20 { get; set; }
        public Icms40 ICMS40 { get; set; }
        public Icms51 ICMS51 { get; set; }
        public Icms90 ICMS90 { get; set; }
        public IcmsSN ICMSSN { get; set; }
        /// <summary>
        /// An int indicator kept next to the ICMS groups.
        /// </summary>
        public int indSemCST { get; set; }
        public IcmsUFDest ICMSUFDest { get; set; }
        public Pis PIS { get; set; }
        public Cofins COFINS { get; set; }
        public Fust FUST { get; set; }
        public Funtel FUNTTEL { get; set; }
        public RetTrib retTrib { get; set; }
    }

    public class Icms00
    {
        /// <summary>
        /// CST is an int, so code 00 is held as 0, and a two-digit display needs padding.
        /// </summary>
        public int CST { get; set; }
        public string vBC { get; set; }
        public string pICMS { get; set; }
        public string vICMS { get; set; }
        public string pFCP { get; set; }
        public string vFCP { get; set; }
    }

    public class Icms20
    {
        public int CST { get; set; }
        /// <summary>
        /// pRedBC is the only field that sets this group apart from Icms00 other than desoneration
        /// and the benefit code.
        /// </summary>
        public string pRedBC { get; set; }
        public string vBC { get; set; }
        public string pICMS { get; set; }
        public string vICMS { get; set; }
        public string vICMSDeson { get; set; }
        public string cBenef { get; set; }
        public string pFCP { get; set; }
        public string vFCP { get; set; }
    }

    public class Icms40
    {
        /// <summary>
        /// Carries no base, rate or tax amount, only the desoneration amount and the benefit code;
        /// Icms51 has the same shape.
        /// </summary>
        public int CST { get; set; }
        public string vICMSDeson { get; set; }
        public string cBenef { get; set; }
    }

    public class Icms51
    {
        public int CST { get; set; }
        public string vICMSDeson { get; set; }
        public string cBenef { get; set; }
    }

    public class Icms90
    {
        public int CST { get; set; }
        public string vBC { get; set; }
        public string pICMS { get; set; }
        public string vICMS { get; set; }
        public string vICMSDeson { get; set; }
        public string cBenef { get; set; }
        public string pFCP { get; set; }
        public string vFCP { get; set; }
    }

    public class IcmsSN
    {
        /// <summary>
        /// indSN is an int indicator that sits next to the CST.
        /// </summary>
        public int CST { get; set; }
        public int indSN { get; set; }
    }

    public class IcmsUFDest
    {
        /// <summary>
        /// The destination state is an int code, and its base, rates and amounts are text.
        /// </summary>
        public int cUFDest { get; set; }
        public string vBCUFDest { get; set; }
        public string pFCPUFDest { get; set; }
        public string pICMSUFDest { get; set; }
        public string vFCPUFDest { get; set; }
        public string vICMSUFDest { get; set; }
        public string vICMSUFEmi { get; set; }
        public string cBenefUFDest { get; set; }
    }

    public class Pis
    {
        public int CST { get; set; }
        public string vBC { get; set; }
        public string pPIS { get; set; }
        public string vPIS { get; set; }
    }

    public class Cofins
    {
        public int CST { get; set; }
        public string vBC { get; set; }
        public string pCOFINS { get; set; }
        public string vCOFINS { get; set; }
    }

    /// <summary>
    /// Fust and Funtel have no CST, only base, rate and amount.
    /// </summary>
    public class Fust
    {
        public string vBC { get; set; }
        public string pFUST { get; set; }
        public string vFUST { get; set; }
    }

    public class Funtel
    {
        public string vBC { get; set; }
        public string pFUNTTEL { get; set; }
        public string vFUNTTEL { get; set; }
    }

    /// <summary>
    /// Per-item withholdings, including an IRRF base; the totals group VRetTribTot has no base
    /// field.
    /// </summary>
    public class RetTrib
    {
        public string vRetPIS { get; set; }
        public string vRetCofins { get; set; }
        public string vRetCSLL { get; set; }
        public string vBCIRRF { get; set; }
        public string vIRRF { get; set; }
    }

    /// <summary>
    /// vPIS, vCOFINS, vFUST and vFUNTTEL sit directly on the totals, while the ICMS totals are
    /// nested in ICMSTot.
    /// </summary>
    public class Total
    {
        public string vProd { get; set; }
        public IcmsTot ICMSTot { get; set; }
        public string vCOFINS { get; set; }
        public string vPIS { get; set; }
        public string vFUNTTEL { get; set; }
        public string vFUST { get; set; }
        public VRetTribTot vRetTribTot { get; set; }
        public string vDesc { get; set; }
        public string vOutro { get; set; }
        public string vNF { get; set; }
    }

    /// <summary>
    /// Holds ICMS base, tax, desoneration and FCP totals.
    /// </summary>
    public class IcmsTot
    {
        public string vBC { get; set; }
        public string vICMS { get; set; }
        public string vICMSDeson { get; set; }
        public string vFCP { get; set; }
    }

    public class VRetTribTot
    {
        public string vRetPIS { get; set; }
        public string vRetCofins { get; set; }
        public string vRetCSLL { get; set; }
        public string vIRRF { get; set; }
    }
}
