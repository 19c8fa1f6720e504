/*
 * Supplies a fixed authorised NF-e XML that the import tests write to disk, with its access key
 * and both CNPJs as constants so tests can match or replace them.
 */
namespace InvoiceOne.Tests.Import
{
    // An authorised NF-e 4.00 (nfeProc: NFe + protNFe, one item) as SEFAZ hands it back; not signed.
    public static class NfeDeTeste
    {
        /// <summary>
        /// Appears twice in the XML, in infNFe's Id after "NFe" and in protNFe's chNFe, so a string
        /// Replace of the key, as FornecedorDoSapTests does, changes both.
        /// </summary>
        public const string Chave = "52250312345678000195550010000012341000012345";
        public const string CnpjEmitente = "12345678000195";
        /// <summary>
        /// ImportacaoDeXmlTests gives its entity this CNPJ so the dest block matches it;
        /// FornecedorDoSapTests replaces it with its own entity's CNPJ.
        /// </summary>
        public const string CnpjDestinatario = "98765432000198";

        /// <summary>
        /// Builds a new string on each call; tests that vary the number replace exact substrings
        /// such as &lt;nNF&gt;1234&lt;/nNF&gt; and &lt;cNF&gt;00001234&lt;/cNF&gt;, so reformatting
        /// those elements makes the replacements match nothing.
        /// </summary>
        public static string NfeProc()
        {
            // The item agrees with the totals: qCom 2 × vUnCom 50 = vProd 100.00, which is also
            // vBC, vNF and the single detPag amount; ICMS at 17.00% of 100.00 gives vICMS 17.00.
            return "<?xml version=\"1.0\" encoding=\"UTF-8\"?>" +
                "<nfeProc xmlns=\"http://www.portalfiscal.inf.br/nfe\" versao=\"4.00\"><NFe><infNFe Id=\"NFe" + Chave + "\" versao=\"4.00\">" +
                "<ide><cUF>52</cUF><cNF>00001234</cNF><natOp>VENDA</natOp><mod>55</mod><serie>1</serie><nNF>1234</nNF>" +
                "<dhEmi>2025-03-14T10:00:00-03:00</dhEmi><tpNF>1</tpNF><idDest>1</idDest><cMunFG>5208707</cMunFG><tpImp>1</tpImp>" +
                "<tpEmis>1</tpEmis><cDV>5</cDV><tpAmb>2</tpAmb><finNFe>1</finNFe><indFinal>0</indFinal><indPres>1</indPres>" +
                "<procEmi>0</procEmi><verProc>1.0</verProc></ide>" +
                "<emit><CNPJ>" + CnpjEmitente + "</CNPJ><xNome>FORNECEDOR DE TESTE LTDA</xNome><enderEmit><xLgr>RUA A</xLgr><nro>1</nro>" +
                "<xBairro>CENTRO</xBairro><cMun>5208707</cMun><xMun>GOIANIA</xMun><UF>GO</UF><CEP>74000000</CEP><cPais>1058</cPais>" +
                "<xPais>BRASIL</xPais></enderEmit><IE>101010101</IE><CRT>3</CRT></emit>" +
                "<dest><CNPJ>" + CnpjDestinatario + "</CNPJ><xNome>EMPRESA DE TESTE SA</xNome><enderDest><xLgr>RUA B</xLgr><nro>2</nro>" +
                "<xBairro>CENTRO</xBairro><cMun>5208707</cMun><xMun>GOIANIA</xMun><UF>GO</UF><CEP>74000000</CEP><cPais>1058</cPais>" +
                "<xPais>BRASIL</xPais></enderDest><indIEDest>1</indIEDest><IE>202020202</IE><email>compras@teste.com.br</email></dest>" +
                "<det nItem=\"1\"><prod><cProd>P001</cProd><cEAN>SEM GTIN</cEAN><xProd>PRODUTO DE TESTE</xProd><NCM>84713012</NCM>" +
                "<CFOP>5102</CFOP><uCom>UN</uCom><qCom>2.0000</qCom><vUnCom>50.0000000000</vUnCom><vProd>100.00</vProd>" +
                "<cEANTrib>SEM GTIN</cEANTrib><uTrib>UN</uTrib><qTrib>2.0000</qTrib><vUnTrib>50.0000000000</vUnTrib><indTot>1</indTot></prod>" +
                "<imposto><ICMS><ICMS00><orig>0</orig><CST>00</CST><modBC>3</modBC><vBC>100.00</vBC><pICMS>17.00</pICMS><vICMS>17.00</vICMS>" +
                "</ICMS00></ICMS><PIS><PISNT><CST>07</CST></PISNT></PIS><COFINS><COFINSNT><CST>07</CST></COFINSNT></COFINS></imposto></det>" +
                "<total><ICMSTot><vBC>100.00</vBC><vICMS>17.00</vICMS><vICMSDeson>0.00</vICMSDeson><vFCP>0.00</vFCP><vBCST>0.00</vBCST>" +
                "<vST>0.00</vST><vFCPST>0.00</vFCPST><vFCPSTRet>0.00</vFCPSTRet><vProd>100.00</vProd><vFrete>0.00</vFrete><vSeg>0.00</vSeg>" +
                "<vDesc>0.00</vDesc><vII>0.00</vII><vIPI>0.00</vIPI><vIPIDevol>0.00</vIPIDevol><vPIS>0.00</vPIS><vCOFINS>0.00</vCOFINS>" +
                "<vOutro>0.00</vOutro><vNF>100.00</vNF></ICMSTot></total><transp><modFrete>9</modFrete></transp>" +
                "<pag><detPag><tPag>01</tPag><vPag>100.00</vPag></detPag></pag></infNFe></NFe>" +
                "<protNFe versao=\"4.00\"><infProt><tpAmb>2</tpAmb><verAplic>SEFAZ-LOCAL</verAplic><chNFe>" + Chave + "</chNFe>" +
                "<dhRecbto>2025-03-14T10:00:05-03:00</dhRecbto><nProt>152250000001234</nProt><digVal>AAAA</digVal><cStat>100</cStat>" +
                "<xMotivo>Autorizado o uso da NF-e</xMotivo></infProt></protNFe></nfeProc>";
        }
    }
}
