namespace InvoiceOne.DI.Importers
{
    public class ChaveDeAcessoNfe
    {
        public string chave { get; set; }   //| BARRAS DPS / chNFSe / BRId / NumPrestadorChav
        public string cUF { get; set; }     // 1
        public string ano { get; set; }     //| BARRAS DPS / chNFSe / BRId / AAMMEmi
        public string mes { get; set; }     //| BARRAS DPS / chNFSe / BRId / AAMMEmi
        public string cnpj { get; set; }    //| BARRAS DPS / chNFSe / BRId / CNPJ ou CPF
        public string mod { get; set; }     // 55
        public string serie { get; set; }   //| BARRAS DPS / chNFSe / BRId / serie
        public string nNF { get; set; }     //| BARRAS DPS / chNFSe / BRId / numero do DPS
        public string tpEmis { get; set; }  //| 1
        public int DocEntry { get; set; }   // DocEntry do Documento relacionado
        public int DocNum { get; set; }     // DocNum do Documento Relacionado
        public string DocType { get; set; } // DocType do Documento relacionado Type = SAPbobsCOM.BoDocumentTypes.dDocument_Items
    }
}
