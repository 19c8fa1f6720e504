/*
 * Models NF-e events sent to SEFAZ. ProcessoDaNfe carries an event's identification fields: state,
 * environment, model, issuer document, access key, type code, sequence and date. From these it
 * computes the event ID, a description and the receiving body. Each subclass writes its own
 * children under detEvento in PreencherDetalhes, and the order of its Adicionar calls is the
 * element order in the XML. Number range voiding reuses the same fields but builds its own ID in
 * place of the event ID.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;
using TaxOne.Sefaz;

namespace TaxOne.Dominio.Nfe.NotasFiscaisEletronicas.Sefaz
{
    // Um evento de uma NF-e (envEvento 1.00): os dados do infEvento; cada tipo escreve o seu próprio detEvento.
    public class ProcessoDaNfe
    {
        public ulong IdLote { get; set; }
        /// <summary>
        /// Defaults to 4.00. The event layout version comes from VersaoDoEvento, not from this
        /// property.
        /// </summary>
        public string versao { get; set; } = "4.00";
        public string versaoSchema { get; set; }
        public short cUF { get; set; }
        public short tpAmb { get; set; }
        public short mod { get; set; }
        public string CNPJ { get; set; }
        public string CPF { get; set; }
        public string ChaveDeAcesso { get; set; }
        public string TipoDoProcesso { get; set; }
        /// <summary>
        /// Kept as text. IdDoEvento pads it to two digits, so "1" and "01" give the same ID.
        /// </summary>
        public string nSeqEvento { get; set; } = "1";
        /// <summary>
        /// Taken when the object is constructed, not when it is sent.
        /// </summary>
        public DateTime DataDoEvento { get; set; } = DateTime.Now;
        // o XML assinado enviado (preenchido no envio)
        public string XmlDeEnvio { get; set; }

        // a versão do leiaute do evento (detEvento/@versao e verEvento)
        public virtual string VersaoDoEvento => "1.00";

        public virtual string DescricaoDoEvento
        {
            get
            {
                // An unknown code falls through to the code itself, so any event with a type set
                // has a non-empty description.
                switch (TipoDoProcesso)
                {
                    case "110110": return "Carta de Correcao";
                    case "110111": return "Cancelamento";
                    case "110140": return "EPEC";
                    case "210200": return "Confirmacao da Operacao";
                    case "210210": return "Ciencia da Operacao";
                    case "210220": return "Desconhecimento da Operacao";
                    case "210240": return "Operacao nao Realizada";
                    default: return TipoDoProcesso;
                }
            }
        }

        // o cOrgao que recebe o evento: o estado da nota, ou 91 (Ambiente Nacional) como quem chama define
        public virtual short OrgaoDoEvento => cUF;

        /// <summary>
        /// Example: type 110111, a 44-digit key and sequence 1 give "ID110111" + key + "01". An
        /// empty or null sequence also gives "01". PadLeft never truncates, so a sequence of 100
        /// adds three digits.
        /// </summary>
        public string IdDoEvento => "ID" + TipoDoProcesso + ChaveDeAcesso + (string.IsNullOrEmpty(nSeqEvento) ? "1" : nSeqEvento).PadLeft(2, '0');

        /// <summary>
        /// Does nothing in the base class, so a type without a subclass leaves detEvento empty.
        /// Subclasses append children in the order the layout expects.
        /// </summary>
        public virtual void PreencherDetalhes(XmlElement detEvento)
        {
        }
    }

    /// <summary>
    /// No constructor sets the type, so the caller picks the 2102xx code. Only 210240 adds xJust,
    /// and only when the text is not empty.
    /// </summary>
    public class EventoManifestoDestinatario : ProcessoDaNfe
    {
        public string xJust { get; set; }

        public override void PreencherDetalhes(XmlElement detEvento)
        {
            if (TipoDoProcesso == "210240" && !string.IsNullOrEmpty(xJust))
                XmlDaSefaz.Adicionar(detEvento, "xJust", xJust);
        }
    }

    public class EventoDeCancelamento : ProcessoDaNfe
    {
        public EventoDeCancelamento()
        {
            // The type is fixed at construction but stays writable through the public setter.
            TipoDoProcesso = "110111";
        }

        public string nProt { get; set; }
        public string xJust { get; set; }
        public short serie { get; set; }
        public long numeroInicial { get; set; }
        public long numeroFinal { get; set; }
        public DateTime DataInclusao { get; set; }

        public override void PreencherDetalhes(XmlElement detEvento)
        {
            // nProt must come before xJust, because the call order becomes the element order.
            XmlDaSefaz.Adicionar(detEvento, "nProt", nProt);
            XmlDaSefaz.Adicionar(detEvento, "xJust", xJust);
        }
    }

    public class EventoDeCartaDeCorrecao : ProcessoDaNfe
    {
        public const string CondicaoDeUso = "A Carta de Correcao e disciplinada pelo paragrafo 1o-A do art. 7o do Convenio S/N, de 15 de dezembro de 1970 e pode ser utilizada para regularizacao de erro ocorrido na emissao de documento fiscal, desde que o erro nao esteja relacionado com: I - as variaveis que determinam o valor do imposto tais como: base de calculo, aliquota, diferenca de preco, quantidade, valor da operacao ou da prestacao; II - a correcao de dados cadastrais que implique mudanca do remetente ou do destinatario; III - a data de emissao ou de saida.";

        public EventoDeCartaDeCorrecao()
        {
            TipoDoProcesso = "110110";
        }

        // o texto da correção (xCorrecao)
        public string xJust { get; set; }

        /// <summary>
        /// The correction text is written first, followed by the fixed conditions-of-use text,
        /// which is sent unchanged every time.
        /// </summary>
        public override void PreencherDetalhes(XmlElement detEvento)
        {
            XmlDaSefaz.Adicionar(detEvento, "xCorrecao", xJust);
            XmlDaSefaz.Adicionar(detEvento, "xCondUso", CondicaoDeUso);
        }
    }

    // Inutilização de uma faixa de números (inutNFe 4.00); não é um evento, mas é enviada com os mesmos dados de identificação.
    public class EventoDeInutilizacaoDeLote : ProcessoDaNfe
    {
        public short serie { get; set; }
        public long numeroInicial { get; set; }
        public long numeroFinal { get; set; }
        public string xJust { get; set; }
        public DateTime DataInclusao { get; set; } = DateTime.Now;

        /// <summary>
        /// Gives the two-digit year of DataInclusao. An unset (MinValue) date falls back to the
        /// current year.
        /// </summary>
        public string Ano => (DataInclusao == DateTime.MinValue ? DateTime.Now : DataInclusao).ToString("yy");

        /// <summary>
        /// Example: cUF 5, an 11-digit CPF, model 55, series 1 and numbers 10 to 20 give "ID" +
        /// "05" + year + "000" + CPF + "55" + "001" + "000000010" + "000000020", 43 characters in
        /// all. CNPJ wins when both documents are set. If CNPJ is empty and CPF is null, PadLeft
        /// throws NullReferenceException. Values longer than their width are not truncated.
        /// </summary>
        public string IdDaInutilizacao =>
            "ID" + cUF.ToString("D2") + Ano + (string.IsNullOrEmpty(CNPJ) ? CPF : CNPJ).PadLeft(14, '0') + mod.ToString("D2") +
            serie.ToString("D3") + numeroInicial.ToString("D9") + numeroFinal.ToString("D9");
    }

    // EPEC (110140): o resumo de uma NF-e emitida em contingência, enviado ao Ambiente Nacional.
    public class EventoPrevioDeEmissaoEmContingencia : ProcessoDaNfe
    {
        public EventoPrevioDeEmissaoEmContingencia()
        {
            TipoDoProcesso = "110140";
        }

        public bool ehEpecNfce { get; set; }
        public string detEvento_IE { get; set; }
        public short detEvento_tpNF { get; set; }
        public DateTime detEvento_dhEmi { get; set; }
        public string detEvento_dest_UF { get; set; }
        public string detEvento_dest_CNPJ { get; set; }
        public string detEvento_dest_CPF { get; set; }
        public string detEvento_dest_idEstrangeiro { get; set; }
        public string detEvento_dest_IE { get; set; }
        public decimal detEvento_dest_vNF { get; set; }
        public decimal detEvento_dest_vICMS { get; set; }
        public decimal detEvento_dest_vST { get; set; }

        /// <summary>
        /// The event goes to the national body 91, except when ehEpecNfce is set; then it goes to
        /// the note's own state.
        /// </summary>
        public override short OrgaoDoEvento => ehEpecNfce ? cUF : (short)91;

        public override void PreencherDetalhes(XmlElement detEvento)
        {
            // cOrgaoAutor is written from the short cUF as it stands, without the two-digit
            // padding that EventoComAutor applies. tpAutor and verAplic are fixed values.
            XmlDaSefaz.Adicionar(detEvento, "cOrgaoAutor", cUF);
            XmlDaSefaz.Adicionar(detEvento, "tpAutor", 1);
            XmlDaSefaz.Adicionar(detEvento, "verAplic", "TaxOne");
            XmlDaSefaz.Adicionar(detEvento, "dhEmi", XmlDaSefaz.DataW3C(detEvento_dhEmi));
            XmlDaSefaz.Adicionar(detEvento, "tpNF", detEvento_tpNF);
            XmlDaSefaz.Adicionar(detEvento, "IE", detEvento_IE);
            // The dest group is created empty and filled below. Exactly one identifier is written,
            // with CNPJ preferred over CPF and CPF over idEstrangeiro. idEstrangeiro is written
            // even when null or empty, so the group always has an identifier.
            var dest = XmlDaSefaz.Adicionar(detEvento, "dest", null);
            XmlDaSefaz.Adicionar(dest, "UF", detEvento_dest_UF);
            if (!string.IsNullOrEmpty(detEvento_dest_CNPJ))
                XmlDaSefaz.Adicionar(dest, "CNPJ", detEvento_dest_CNPJ);
            else if (!string.IsNullOrEmpty(detEvento_dest_CPF))
                XmlDaSefaz.Adicionar(dest, "CPF", detEvento_dest_CPF);
            else
                XmlDaSefaz.Adicionar(dest, "idEstrangeiro", detEvento_dest_idEstrangeiro ?? string.Empty);
            // The recipient IE is optional and is left out when empty.
            if (!string.IsNullOrEmpty(detEvento_dest_IE))
                XmlDaSefaz.Adicionar(dest, "IE", detEvento_dest_IE);
            // Amounts use the invariant culture with two decimals, so 1234.5 becomes "1234.50"
            // whatever the machine culture is.
            XmlDaSefaz.Adicionar(dest, "vNF", detEvento_dest_vNF.ToString("0.00", CultureInfo.InvariantCulture));
            XmlDaSefaz.Adicionar(dest, "vICMS", detEvento_dest_vICMS.ToString("0.00", CultureInfo.InvariantCulture));
            XmlDaSefaz.Adicionar(dest, "vST", detEvento_dest_vST.ToString("0.00", CultureInfo.InvariantCulture));
        }
    }
}
