// Dados de impressão da NFCom: identificação, emitente, destinatário, assinante e os grupos da fatura.
namespace TaxOne.Dominio.Nfcom.Sefaz
{
    /// <summary>
    /// cUF, tpAmb, mod and the other indicators are int, while serie, nNF, cNF and cDV are strings,
    /// so leading zeros are kept.
    /// </summary>
    public class Ide
    {
        public int cUF { get; set; }
        public int tpAmb { get; set; }
        public int mod { get; set; }
        public string serie { get; set; }
        public string nNF { get; set; }
        public string cNF { get; set; }
        public string cDV { get; set; }
        /// <summary>
        /// Raw XML date-time, which ToDateTimePtBr turns into dd/MM/yyyy HH:mm:ss.
        /// </summary>
        public string dhEmi { get; set; }
        public int tpEmis { get; set; }
        public string nSiteAutoriz { get; set; }
        public string cMunFG { get; set; }
        public int finNFCom { get; set; }
        public int tpFat { get; set; }
        public string verProc { get; set; }
        public int indPrePago { get; set; }
        public int indCessaoMeiosRede { get; set; }
        public int indNotaEntrada { get; set; }
        /// <summary>
        /// dhCont and xJust describe contingency emission and may be empty.
        /// </summary>
        public string dhCont { get; set; }
        public string xJust { get; set; }
    }

    public class Emit
    {
        public string CNPJ { get; set; }
        public string IE { get; set; }
        /// <summary>
        /// A second state registration for the destination state, kept as text.
        /// </summary>
        public string IEUFDest { get; set; }
        public int CRT { get; set; }
        public string xNome { get; set; }
        public string xFant { get; set; }
        public EnderEmit enderEmit { get; set; }
    }

    public class EnderEmit
    {
        public string xLgr { get; set; }
        public string nro { get; set; }
        public string xCpl { get; set; }
        public string xBairro { get; set; }
        public string cMun { get; set; }
        public string xMun { get; set; }
        public string CEP { get; set; }
        public string UF { get; set; }
        public string fone { get; set; }
        public string email { get; set; }
    }

    /// <summary>
    /// CNPJ, CPF and idOutros are separate properties, and nothing here makes them exclusive.
    /// </summary>
    public class Dest
    {
        public string xNome { get; set; }
        public string CNPJ { get; set; }
        public string CPF { get; set; }
        public string idOutros { get; set; }
        /// <summary>
        /// indIEDest is an int code, and IE and IM stay as text.
        /// </summary>
        public int indIEDest { get; set; }
        public string IE { get; set; }
        public string IM { get; set; }
        public EnderDest enderDest { get; set; }
    }

    /// <summary>
    /// Same fields as EnderEmit plus cPais and xPais.
    /// </summary>
    public class EnderDest
    {
        public string xLgr { get; set; }
        public string nro { get; set; }
        public string xCpl { get; set; }
        public string xBairro { get; set; }
        public string cMun { get; set; }
        public string xMun { get; set; }
        public string CEP { get; set; }
        public string UF { get; set; }
        public string cPais { get; set; }
        public string xPais { get; set; }
        public string fone { get; set; }
        public string email { get; set; }
    }

    /// <summary>
    /// tpAssinante, tpServUtil, cUFPrinc and cUFAdic are int codes.
    /// </summary>
    public class Assinante
    {
        public string iCodAssinante { get; set; }
        public int tpAssinante { get; set; }
        public int tpServUtil { get; set; }
        public string nContrato { get; set; }
        /// <summary>
        /// Raw XML dates, printable as dd/MM/yyyy through ToDatePtBr.
        /// </summary>
        public string dContratoIni { get; set; }
        public string dContratoFim { get; set; }
        public string NroTermPrinc { get; set; }
        public int cUFPrinc { get; set; }
        public string NroTermAdic { get; set; }
        public int cUFAdic { get; set; }
    }

    /// <summary>
    /// chNFCom is the key of the substituted NFCom. A 44-digit key passed through
    /// FormataChaveAcesso gives (44+3)/4 = 11 groups of four.
    /// </summary>
    public class GSub
    {
        public string chNFCom { get; set; }
        public Gnf gNF { get; set; }
        /// <summary>
        /// The substitution reason is an int code.
        /// </summary>
        public int motSub { get; set; }
    }

    /// <summary>
    /// Either chNFComLocal or gNF identifies the co-billed document.
    /// </summary>
    public class GCofat
    {
        public string chNFComLocal { get; set; }
        public Gnf gNF { get; set; }
    }

    // Uma nota do Convênio 115 (modelo 21/22) que a NFCom substitui ou com a qual é faturada.
    public class Gnf
    {
        public string CNPJ { get; set; }
        /// <summary>
        /// mod is an int, while CompetEmis and hash115 stay as raw text.
        /// </summary>
        public int mod { get; set; }
        public string serie { get; set; }
        public string nNF { get; set; }
        public string CompetEmis { get; set; }
        public string hash115 { get; set; }
    }

    /// <summary>
    /// Point balances, redeemed points and their reference dates are all kept as text.
    /// </summary>
    public class GFidelidade
    {
        public string qtdSaldoPts { get; set; }
        public string dRefSaldoPts { get; set; }
        public string qtdPtsResg { get; set; }
        public string dRefResgPts { get; set; }
    }

    /// <summary>
    /// Competence, due date, usage period and payment codes are raw text, with an optional mailing
    /// address and PIX group.
    /// </summary>
    public class GFat
    {
        public string CompetFat { get; set; }
        public string dVencFat { get; set; }
        public string dPerUsoIni { get; set; }
        public string dPerUsoFim { get; set; }
        public string codBarras { get; set; }
        public string codDebAuto { get; set; }
        public string codBanco { get; set; }
        public string codAgencia { get; set; }
        public EnderCorresp enderCorresp { get; set; }
        public GPIX gPIX { get; set; }
    }

    /// <summary>
    /// A mailing address for the bill, separate from the emitter and recipient addresses.
    /// </summary>
    public class EnderCorresp
    {
        public string xLgr { get; set; }
        public string nro { get; set; }
        public string xCpl { get; set; }
        public string xBairro { get; set; }
        public string cMun { get; set; }
        public string xMun { get; set; }
        public string CEP { get; set; }
        public string UF { get; set; }
        public string fone { get; set; }
        public string email { get; set; }
    }

    public class GPIX
    {
        public string urlQRCodePIX { get; set; }
    }

    /// <summary>
    /// CNPJ of the central billing party and its state as an int code.
    /// </summary>
    public class GFatCentral
    {
        public string CNPJ { get; set; }
        public int cUF { get; set; }
    }

    /// <summary>
    /// Holds a CNPJ or a CPF allowed to download the XML.
    /// </summary>
    public class AutXML
    {
        public string CNPJ { get; set; }
        public string CPF { get; set; }
    }

    /// <summary>
    /// idCSRT and hashCSRT are kept as text, alongside the technical contact data.
    /// </summary>
    public class GRespTec
    {
        public string CNPJ { get; set; }
        public string xContato { get; set; }
        public string email { get; set; }
        public string fone { get; set; }
        public string idCSRT { get; set; }
        public string hashCSRT { get; set; }
    }
}
