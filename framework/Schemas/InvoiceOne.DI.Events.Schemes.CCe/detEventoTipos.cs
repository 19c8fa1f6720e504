/*
 * Fixed-text enums for this folder's event details. TEventoInfEventoTpEvento and
 * TEventoInfEventoDetEventoVersao each have one member, so their literal is the only value read or
 * written. detEventoDescEvento and detEventoXCondUso each map the same text twice, once with
 * accented characters and once without, so input in either spelling is read.
 */
using System.Xml.Serialization;

namespace InvoiceOne.DI.Events.Schemes.CCe
{
    /// <summary>
    /// A non-nullable property of this type is always written as 110110, even when it is never
    /// assigned.
    /// </summary>
    [XmlType(Namespace = "http://www.oobj.com.br/nfe")]
    public enum TEventoInfEventoTpEvento
    {
        [XmlEnum("110110")]
        Item110110
    }

    /// <summary>
    /// Accented and unaccented spellings are separate members. Reading picks the member whose
    /// literal matches exactly, and the member assigned decides which spelling is written. An unset
    /// property writes the accented first one.
    /// </summary>
    [XmlType(Namespace = "http://www.oobj.com.br/nfe")]
    public enum detEventoDescEvento
    {
        [XmlEnum("Carta de Correção")]
        CartadeCorrecao,
        [XmlEnum("Carta de Correcao")]
        CartadeCorrecao1
    }

    /// <summary>
    /// The literal must match the input character for character, including punctuation and spacing.
    /// Text differing in any way from both members makes XmlSerializer throw while reading.
    /// </summary>
    [XmlType(Namespace = "http://www.oobj.com.br/nfe")]
    public enum detEventoXCondUso
    {
        [XmlEnum("A Carta de Correção é disciplinada pelo § 1º-A do art. 7º do Convênio S/N, de 15 de dezembro de 1970 e pode ser utilizada para regularização de erro ocorrido na emissão de documento fiscal, desde que o erro não esteja relacionado com: I - as variáveis que determinam o valor do imposto tais como: base de cálculo, alíquota, diferença de preço, quantidade, valor da operação ou da prestação; II - a correção de dados cadastrais que implique mudança do remetente ou do destinatário; III - a data de emissão ou de saída.")]
        ACartadeCorreçãoédisciplinadapelo1ºAdoart7ºdoConvênioSNde15dedezembrode1970epodeserutilizadapararegularizaçãodeerroocorridonaemissãodedocumentofiscaldesdequeoerronãoestejarelacionadocomIasvariáveisquedeterminamovalordoimpostotaiscomobasedecálculoalíquotadiferençadepreçoquantidadevalordaoperaçãooudaprestaçãoIIacorreçãodedadoscadastraisqueimpliquemudançadoremetenteoudodestinatárioIIIadatadeemissãooudesaída,
        [XmlEnum("A Carta de Correcao e disciplinada pelo paragrafo 1o-A do art. 7o do Convenio S/N, de 15 de dezembro de 1970 e pode ser utilizada para regularizacao de erro ocorrido na emissao de documento fiscal, desde que o erro nao esteja relacionado com: I - as variaveis que determinam o valor do imposto tais como: base de calculo, aliquota, diferenca de preco, quantidade, valor da operacao ou da prestacao; II - a correcao de dados cadastrais que implique mudanca do remetente ou do destinatario; III - a data de emissao ou de saida.")]
        ACartadeCorrecaoedisciplinadapeloparagrafo1oAdoart7odoConvenioSNde15dedezembrode1970epodeserutilizadapararegularizacaodeerroocorridonaemissaodedocumentofiscaldesdequeoerronaoestejarelacionadocomIasvariaveisquedeterminamovalordoimpostotaiscomobasedecalculoaliquotadiferencadeprecoquantidadevalordaoperacaooudaprestacaoIIacorrecaodedadoscadastraisqueimpliquemudancadoremetenteoudodestinatarioIIIadatadeemissaooudesaida
    }

    /// <summary>
    /// Only "1.00" is accepted; any other version text throws on read.
    /// </summary>
    [XmlType(Namespace = "http://www.oobj.com.br/nfe")]
    public enum TEventoInfEventoDetEventoVersao
    {
        [XmlEnum("1.00")]
        Item100
    }
}
