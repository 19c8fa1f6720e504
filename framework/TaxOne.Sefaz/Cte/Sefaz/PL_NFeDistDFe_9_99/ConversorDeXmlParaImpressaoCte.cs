/*
 * Turns a processed CT-e XML into a CteImpressao for printing. ObterCteImpressao first passes the
 * text through XmlDaSefaz.ParaNamespaceDaSefaz with the CT-e namespace. It then takes the main
 * groups from the root or from infCte and reads every value through the XmlDaSefaz helpers.
 * Participante builds each party, and ObterTomador then picks or builds the payer from the parties
 * already built. The modelo argument is copied into the result unchanged.
 */
using System.Linq;
using System.Xml;
using TaxOne.Dominio.CTe.ReconhecimentoDeTranspoteEletronico.Sefaz.Impressao;
using TaxOne.Sefaz;

namespace TaxOne.Cte.Sefaz.PL_NFeDistDFe_9_99
{
    // Lê um CT-e/CT-e OS (cteProc/cteOSProc, como a distribuição de DF-e o entrega) para o seu DACTE.
    public class ConversorDeXmlParaImpressaoCte : IConversorDeXmlDoCte
    {
        public CteImpressao ObterCteImpressao(string xml, string modelo)
        {
            var raiz = XmlDaSefaz.ParaNamespaceDaSefaz(xml, XmlDaSefaz.NamespaceCte).DocumentElement;
            var infCte = XmlDaSefaz.Elemento(raiz, "infCte");
            var ide = XmlDaSefaz.Elemento(infCte, "ide");
            var vPrest = XmlDaSefaz.Elemento(infCte, "vPrest");
            var infCarga = XmlDaSefaz.Elemento(infCte, "infCarga");
            var infProt = XmlDaSefaz.Elemento(raiz, "infProt");
            // An Id made of "CTe" followed by the key loses its three-letter prefix to give the
            // access key. GetAttribute gives an empty string when Id is missing, so the ?? only
            // covers a missing infCte; in both cases the key then comes from the protocol's chCTe.
            var id = infCte?.GetAttribute("Id") ?? string.Empty;

            var cte = new CteImpressao
            {
                Modelo = modelo,
                ChaveDeAcesso = id.StartsWith("CTe") ? id.Substring(3) : XmlDaSefaz.Valor(infProt, "chCTe"),
                Numero = XmlDaSefaz.Valor(ide, "nCT"),
                Serie = XmlDaSefaz.Valor(ide, "serie"),
                DataDeEmissao = XmlDaSefaz.ValorData(ide, "dhEmi"),
                TipoAmbiente = XmlDaSefaz.Valor(ide, "tpAmb"),
                TipoCte = XmlDaSefaz.Valor(ide, "tpCTe"),
                TipoServico = XmlDaSefaz.Valor(ide, "tpServ"),
                Modal = XmlDaSefaz.Valor(ide, "modal"),
                Cfop = XmlDaSefaz.Valor(ide, "CFOP"),
                NaturezaDaOperacao = XmlDaSefaz.Valor(ide, "natOp"),
                InicioDaPrestacao = XmlDaSefaz.Valor(ide, "xMunIni") + "/" + XmlDaSefaz.Valor(ide, "UFIni"),
                FimDaPrestacao = XmlDaSefaz.Valor(ide, "xMunFim") + "/" + XmlDaSefaz.Valor(ide, "UFFim"),
                Protocolo = XmlDaSefaz.Valor(infProt, "nProt"),
                DataDoProtocolo = XmlDaSefaz.ValorData(infProt, "dhRecbto"),
                Emitente = Participante(XmlDaSefaz.Elemento(infCte, "emit"), "enderEmit"),
                Remetente = Participante(XmlDaSefaz.Elemento(infCte, "rem"), "enderReme"),
                Destinatario = Participante(XmlDaSefaz.Elemento(infCte, "dest"), "enderDest"),
                Expedidor = Participante(XmlDaSefaz.Elemento(infCte, "exped"), "enderExped"),
                Recebedor = Participante(XmlDaSefaz.Elemento(infCte, "receb"), "enderReceb"),
                ValorTotalDaPrestacao = XmlDaSefaz.ValorDecimal(vPrest, "vTPrest"),
                ValorAReceber = XmlDaSefaz.ValorDecimal(vPrest, "vRec"),
                ValorDoIcms = XmlDaSefaz.ValorDecimal(XmlDaSefaz.Elemento(infCte, "imp"), "vICMS"),
                ValorDaCarga = XmlDaSefaz.ValorDecimal(infCarga, "vCarga"),
                ProdutoPredominante = XmlDaSefaz.Valor(infCarga, "proPred"),
                Observacoes = XmlDaSefaz.Valor(XmlDaSefaz.Elemento(infCte, "compl"), "xObs")
            };
            // Tomador is set after the initializer because the toma3 case returns one of the
            // parties already stored in cte, as the same object, so those parties must be filled
            // first.
            cte.Tomador = ObterTomador(infCte, ide, cte);

            // Without a vPrest group, Componentes keeps whatever CteImpressao gives it by default.
            if (vPrest != null)
            {
                // Only direct children whose local name is Comp count, in document order.
                cte.Componentes = vPrest.ChildNodes.OfType<XmlElement>().Where(c => c.LocalName == "Comp")
                    .Select(c => new ComponenteDoValorDoCte { Nome = XmlDaSefaz.Valor(c, "xNome"), Valor = XmlDaSefaz.ValorDecimal(c, "vComp") })
                    .ToList();
            }

            // local-name() makes the query ignore namespaces. XPath is case-sensitive, so infCTe
            // here is not the main infCte. NF-e keys and CT-e keys are gathered from anywhere
            // under the root, in document order.
            cte.DocumentosOriginarios = raiz.SelectNodes(".//*[local-name()='infNFe']/*[local-name()='chave'] | .//*[local-name()='infCTe']/*[local-name()='chCTe']")
                .OfType<XmlElement>().Select(c => c.InnerText).ToList();
            return cte;
        }

        // toma3 indica um dos participantes (0 remetente, 1 expedidor, 2 recebedor, 3 destinatário); toma4 e
        // o toma do CT-e OS trazem o próprio tomador.
        private static ParticipanteDoCte ObterTomador(XmlElement infCte, XmlElement ide, CteImpressao cte)
        {
            // toma4 is checked first; with neither toma4 nor toma3 the payer is read from a toma
            // group under infCte, and a missing group gives null.
            var toma4 = XmlDaSefaz.Elemento(ide, "toma4");
            if (toma4 != null)
                return Participante(toma4, "enderToma");
            var toma3 = XmlDaSefaz.Elemento(ide, "toma3");
            if (toma3 == null)
                return Participante(XmlDaSefaz.Elemento(infCte, "toma"), "enderToma");
            switch (XmlDaSefaz.Valor(toma3, "toma"))
            {
                // Any value other than 1, 2 or 3, including 0 or an empty one, falls to the
                // remetente, which may itself be null when rem is absent.
                case "1":
                    return cte.Expedidor;
                case "2":
                    return cte.Recebedor;
                case "3":
                    return cte.Destinatario;
                default:
                    return cte.Remetente;
            }
        }

        private static ParticipanteDoCte Participante(XmlElement participante, string grupoDoEndereco)
        {
            // A missing group gives null, so an absent exped or receb leaves that party null.
            if (participante == null)
                return null;
            var endereco = XmlDaSefaz.Elemento(participante, grupoDoEndereco);
            // The CNPJ is preferred; the CPF is read only when the CNPJ is empty.
            var cnpj = XmlDaSefaz.Valor(participante, "CNPJ");
            // The address joins "xLgr, nro - xBairro" and trims spaces, commas and hyphens from
            // both ends, so with an empty xBairro "Rua A, 10 - " becomes "Rua A, 10". The phone is
            // read from the party element, not from its address group.
            return new ParticipanteDoCte
            {
                CnpjCpf = string.IsNullOrEmpty(cnpj) ? XmlDaSefaz.Valor(participante, "CPF") : cnpj,
                InscricaoEstadual = XmlDaSefaz.Valor(participante, "IE"),
                Nome = XmlDaSefaz.Valor(participante, "xNome"),
                Endereco = (XmlDaSefaz.Valor(endereco, "xLgr") + ", " + XmlDaSefaz.Valor(endereco, "nro") + " - " + XmlDaSefaz.Valor(endereco, "xBairro")).Trim(' ', ',', '-'),
                Municipio = XmlDaSefaz.Valor(endereco, "xMun"),
                UF = XmlDaSefaz.Valor(endereco, "UF"),
                Cep = XmlDaSefaz.Valor(endereco, "CEP"),
                Fone = XmlDaSefaz.Valor(participante, "fone")
            };
        }
    }
}
