using System.Linq;
using System.Xml;
using TaxOne.Dominio.Nfe.Impressoes;
using TaxOne.Dominio.Nfe.NotasFiscaisEletronicas;
using TaxOne.Sefaz;

namespace TaxOne.Nfe.Sefaz.Conversores
{
    public class ConversoresDeXml : IConversoresDeXml
    {
        public IConversorDeXml ObterConversorPara(string pacoteDeLiberacao)
        {
            // every schema package of NF-e 4.00 (PL_009*, PL_010*) keeps the layout of the printed groups
            return new ConversorDeXmlDaNfeAutorizada(pacoteDeLiberacao);
        }
    }

    // Reads the authorised NF-e/NFC-e (nfeProc, or a bare NFe) into what its DANFE prints.
    public class ConversorDeXmlDaNfeAutorizada : IConversorDeXml
    {
        private readonly string _pacoteDeLiberacao;

        public ConversorDeXmlDaNfeAutorizada(string pacoteDeLiberacao)
        {
            _pacoteDeLiberacao = pacoteDeLiberacao;
        }

        public NotaFiscalEletronica ObterNotaFiscalDoXmlAutorizado(string xml)
        {
            var raiz = XmlDaSefaz.ParaNamespaceDaSefaz(xml).DocumentElement;
            var infNFe = XmlDaSefaz.Elemento(raiz, "infNFe");
            var ide = XmlDaSefaz.Elemento(infNFe, "ide");
            var emit = XmlDaSefaz.Elemento(infNFe, "emit");
            var enderEmit = XmlDaSefaz.Elemento(emit, "enderEmit");
            var dest = XmlDaSefaz.Elemento(infNFe, "dest");
            var enderDest = XmlDaSefaz.Elemento(dest, "enderDest");
            var icmsTot = XmlDaSefaz.Elemento(infNFe, "ICMSTot");
            var transp = XmlDaSefaz.Elemento(infNFe, "transp");
            var transporta = XmlDaSefaz.Elemento(transp, "transporta");
            var infAdic = XmlDaSefaz.Elemento(infNFe, "infAdic");
            var infProt = XmlDaSefaz.Elemento(raiz, "infProt");
            var infNFeSupl = XmlDaSefaz.Elemento(raiz, "infNFeSupl");
            var id = infNFe?.GetAttribute("Id") ?? string.Empty;

            var nota = new NotaFiscalEletronica
            {
                Xml = xml,
                XmlProc = xml,
                versao = infNFe?.GetAttribute("versao") ?? "4.00",
                versaoSchema = _pacoteDeLiberacao,
                ChaveDeAcesso = id.StartsWith("NFe") ? id.Substring(3) : XmlDaSefaz.Valor(infProt, "chNFe"),
                ide_cUF = XmlDaSefaz.ValorShort(ide, "cUF"),
                ide_cNF = XmlDaSefaz.ValorLong(ide, "cNF"),
                ide_natOp = XmlDaSefaz.Valor(ide, "natOp"),
                ide_mod = XmlDaSefaz.ValorShort(ide, "mod"),
                ide_serie = XmlDaSefaz.ValorShort(ide, "serie"),
                ide_nNF = XmlDaSefaz.ValorLong(ide, "nNF"),
                ide_dhEmi = XmlDaSefaz.ValorData(ide, "dhEmi"),
                ide_dhSaiEnt = XmlDaSefaz.ValorData(ide, "dhSaiEnt"),
                ide_tpNF = XmlDaSefaz.ValorShort(ide, "tpNF"),
                ide_tpEmis = XmlDaSefaz.ValorShort(ide, "tpEmis"),
                ide_cDV = XmlDaSefaz.ValorShort(ide, "cDV"),
                ide_tpAmb = XmlDaSefaz.ValorShort(ide, "tpAmb"),
                ide_dhCont = XmlDaSefaz.ValorData(ide, "dhCont"),
                ide_xJust = XmlDaSefaz.Valor(ide, "xJust"),
                emit_CNPJ = XmlDaSefaz.Valor(emit, "CNPJ"),
                emit_CPF = XmlDaSefaz.Valor(emit, "CPF"),
                emit_IE = XmlDaSefaz.Valor(emit, "IE"),
                emit_IEST = XmlDaSefaz.Valor(emit, "IEST"),
                emit_xNome = XmlDaSefaz.Valor(emit, "xNome"),
                emit_xFant = XmlDaSefaz.Valor(emit, "xFant"),
                emit_enderEmit_xLgr = XmlDaSefaz.Valor(enderEmit, "xLgr"),
                emit_enderEmit_nro = XmlDaSefaz.Valor(enderEmit, "nro"),
                emit_enderEmit_xBairro = XmlDaSefaz.Valor(enderEmit, "xBairro"),
                emit_enderEmit_xMun = XmlDaSefaz.Valor(enderEmit, "xMun"),
                emit_enderEmit_UF = XmlDaSefaz.Valor(enderEmit, "UF"),
                emit_enderEmit_CEP = XmlDaSefaz.Valor(enderEmit, "CEP"),
                emit_enderEmit_fone = XmlDaSefaz.Valor(enderEmit, "fone"),
                dest_CNPJ = XmlDaSefaz.Valor(dest, "CNPJ"),
                dest_CPF = XmlDaSefaz.Valor(dest, "CPF"),
                dest_idEstrangeiro = XmlDaSefaz.Valor(dest, "idEstrangeiro"),
                dest_IE = XmlDaSefaz.Valor(dest, "IE"),
                dest_xNome = XmlDaSefaz.Valor(dest, "xNome"),
                dest_enderDest_xLgr = XmlDaSefaz.Valor(enderDest, "xLgr"),
                dest_enderDest_nro = XmlDaSefaz.Valor(enderDest, "nro"),
                dest_enderDest_xBairro = XmlDaSefaz.Valor(enderDest, "xBairro"),
                dest_enderDest_xMun = XmlDaSefaz.Valor(enderDest, "xMun"),
                dest_enderDest_UF = XmlDaSefaz.Valor(enderDest, "UF"),
                dest_enderDest_CEP = XmlDaSefaz.Valor(enderDest, "CEP"),
                dest_enderDest_fone = XmlDaSefaz.Valor(enderDest, "fone"),
                total_ICMSTot_vBC = XmlDaSefaz.ValorDecimal(icmsTot, "vBC"),
                total_ICMSTot_vICMS = XmlDaSefaz.ValorDecimal(icmsTot, "vICMS"),
                total_ICMSTot_vBCST = XmlDaSefaz.ValorDecimal(icmsTot, "vBCST"),
                total_ICMSTot_vST = XmlDaSefaz.ValorDecimal(icmsTot, "vST"),
                total_ICMSTot_vProd = XmlDaSefaz.ValorDecimal(icmsTot, "vProd"),
                total_ICMSTot_vFrete = XmlDaSefaz.ValorDecimal(icmsTot, "vFrete"),
                total_ICMSTot_vSeg = XmlDaSefaz.ValorDecimal(icmsTot, "vSeg"),
                total_ICMSTot_vDesc = XmlDaSefaz.ValorDecimal(icmsTot, "vDesc"),
                total_ICMSTot_vIPI = XmlDaSefaz.ValorDecimal(icmsTot, "vIPI"),
                total_ICMSTot_vOutro = XmlDaSefaz.ValorDecimal(icmsTot, "vOutro"),
                total_ICMSTot_vNF = XmlDaSefaz.ValorDecimal(icmsTot, "vNF"),
                total_ICMSTot_vTotTrib = XmlDaSefaz.ValorDecimal(icmsTot, "vTotTrib"),
                pag_vTroco = XmlDaSefaz.ValorDecimal(XmlDaSefaz.Elemento(infNFe, "pag"), "vTroco"),
                transp_modFrete = XmlDaSefaz.ValorShort(transp, "modFrete"),
                transp_transporta_xNome = XmlDaSefaz.Valor(transporta, "xNome"),
                transp_transporta_CNPJ = XmlDaSefaz.Valor(transporta, "CNPJ"),
                transp_veicTransp_placa = XmlDaSefaz.Valor(XmlDaSefaz.Elemento(transp, "veicTransp"), "placa"),
                infAdic_infAdFisco = XmlDaSefaz.Valor(infAdic, "infAdFisco"),
                infAdic_infCpl = XmlDaSefaz.Valor(infAdic, "infCpl"),
                infProt_nProt = XmlDaSefaz.Valor(infProt, "nProt"),
                infProt_dhRecbto = XmlDaSefaz.ValorData(infProt, "dhRecbto"),
                infNFeSupl_qrCode = XmlDaSefaz.Valor(infNFeSupl, "qrCode"),
                infNFeSupl_urlChave = XmlDaSefaz.Valor(infNFeSupl, "urlChave")
            };

            nota.Detalhes = Filhos(infNFe, "det").Select(det =>
            {
                var prod = XmlDaSefaz.Elemento(det, "prod");
                var icms = XmlDaSefaz.Elemento(det, "ICMS")?.FirstChild;
                var ipi = XmlDaSefaz.Elemento(det, "IPITrib");
                int.TryParse(det.GetAttribute("nItem"), out var nItem);
                return new DetalhesDaNotaFiscalEletronica
                {
                    nItem = nItem,
                    prod_cProd = XmlDaSefaz.Valor(prod, "cProd"),
                    prod_cEAN = XmlDaSefaz.Valor(prod, "cEAN"),
                    prod_xProd = XmlDaSefaz.Valor(prod, "xProd"),
                    prod_NCM = XmlDaSefaz.Valor(prod, "NCM"),
                    prod_CFOP = XmlDaSefaz.Valor(prod, "CFOP"),
                    prod_uCom = XmlDaSefaz.Valor(prod, "uCom"),
                    prod_qCom = XmlDaSefaz.ValorDecimal(prod, "qCom"),
                    prod_vUnCom = XmlDaSefaz.ValorDecimal(prod, "vUnCom"),
                    prod_vProd = XmlDaSefaz.ValorDecimal(prod, "vProd"),
                    prod_vDesc = XmlDaSefaz.ValorDecimal(prod, "vDesc"),
                    imposto_icms_orig = XmlDaSefaz.Valor(icms, "orig"),
                    imposto_icms_CST = icms == null ? string.Empty : XmlDaSefaz.Valor(icms, "CST") + XmlDaSefaz.Valor(icms, "CSOSN"),
                    imposto_icms_vBC = XmlDaSefaz.ValorDecimal(icms, "vBC"),
                    imposto_icms_pICMS = XmlDaSefaz.ValorDecimal(icms, "pICMS"),
                    imposto_icms_vICMS = XmlDaSefaz.ValorDecimal(icms, "vICMS"),
                    imposto_ipi_pIPI = XmlDaSefaz.ValorDecimal(ipi, "pIPI"),
                    imposto_ipi_vIPI = XmlDaSefaz.ValorDecimal(ipi, "vIPI"),
                    InfAdProd = XmlDaSefaz.Valor(det, "infAdProd")
                };
            }).ToList();

            nota.Duplicatas = Filhos(XmlDaSefaz.Elemento(infNFe, "cobr"), "dup").Select(dup => new DadosDeDuplicatasDaNota
            {
                nDup = XmlDaSefaz.Valor(dup, "nDup"),
                dVenc = XmlDaSefaz.ValorData(dup, "dVenc"),
                vDup = XmlDaSefaz.ValorDecimal(dup, "vDup")
            }).ToList();

            nota.VolumeDoTransportes = Filhos(transp, "vol").Select(vol => new VolumeDoTransporte
            {
                qVol = XmlDaSefaz.ValorLong(vol, "qVol"),
                esp = XmlDaSefaz.Valor(vol, "esp"),
                marca = XmlDaSefaz.Valor(vol, "marca"),
                nVol = XmlDaSefaz.Valor(vol, "nVol"),
                pesoL = XmlDaSefaz.ValorDecimal(vol, "pesoL"),
                pesoB = XmlDaSefaz.ValorDecimal(vol, "pesoB")
            }).ToList();

            nota.DadosDosPagamentos = Filhos(XmlDaSefaz.Elemento(infNFe, "pag"), "detPag").Select(pag => new DadoDoPagamento
            {
                tPag = XmlDaSefaz.ValorShort(pag, "tPag"),
                vPag = XmlDaSefaz.ValorDecimal(pag, "vPag")
            }).ToList();

            return nota;
        }

        private static XmlElement[] Filhos(XmlElement pai, string nome)
        {
            return pai == null ? new XmlElement[0] : pai.ChildNodes.OfType<XmlElement>().Where(c => c.LocalName == nome).ToArray();
        }
    }
}
