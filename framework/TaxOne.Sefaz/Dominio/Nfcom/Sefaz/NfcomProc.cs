using System.Collections.Generic;

// Dados de impressão de uma NFCom autorizada (modelo 62): os grupos do nfcomProc com os textos como o DANFE-COM os mostra
// (datas dd/MM/yyyy, valores pt-BR, códigos como números). A fonte de dados do relatório ("NfcomProc") navega por estas propriedades.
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
        // O logotipo do emitente (arquivo de imagem), posto na impressão.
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
