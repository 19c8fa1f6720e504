using System.Collections.Generic;

// Print data of an authorised NFCom (modelo 62): the groups of nfcomProc with the texts as the DANFE-COM shows them
// (dates dd/MM/yyyy, values pt-BR, codes as numbers). The report's data source ("NfcomProc") browses these properties.
namespace TaxOne.Dominio.Nfcom.Sefaz
{
    public class NfcomProc
    {
        public Nfcom NFCom { get; set; }
        public ProtNFCom protNFCom { get; set; }
        public string versao { get; set; }
    }

    public class Nfcom
    {
        public InfNFCom infNFCom { get; set; }
        public InfNFComSupl infNFComSupl { get; set; }
    }

    public class InfNFCom
    {
        public Ide ide { get; set; }
        public Emit emit { get; set; }
        public Dest dest { get; set; }
        public Assinante assinante { get; set; }
        public GSub gSub { get; set; }
        public GCofat gCofat { get; set; }
        public List<Det> det { get; set; }
        public Total total { get; set; }
        public GFidelidade gFidelidade { get; set; }
        public GFat gFat { get; set; }
        public GFatCentral gFatCentral { get; set; }
        public AutXML autXML { get; set; }
        public InfAdic infAdic { get; set; }
        public GRespTec gRespTec { get; set; }
        public string Id { get; set; }
        public string versao { get; set; }
        // The issuer's logo (image file), put on the printout.
        public byte[] Logo { get; set; }
    }

    public class InfNFComSupl
    {
        public string qrCodNFCom { get; set; }
    }

    public class ProtNFCom
    {
        public InfProt infProt { get; set; }
        public InfFisco infFisco { get; set; }
        public string versao { get; set; }
    }

    public class InfProt
    {
        public int tpAmb { get; set; }
        public string verAplic { get; set; }
        public string chNFCom { get; set; }
        public string dhRecbto { get; set; }
        public string nProt { get; set; }
        public string digVal { get; set; }
        public string cStat { get; set; }
        public string xMotivo { get; set; }
        public string Id { get; set; }
    }

    public class InfFisco
    {
        public string cMsg { get; set; }
        public string xMsg { get; set; }
    }

    public class InfAdic
    {
        public string infAdFisco { get; set; }
    }
}
