/*
 * Builds DadosProrrogacaoIcms payloads for extension events, either a request or its cancellation,
 * and for querying such events. It also builds a signed protocol-query request. The constructor
 * loads the event's Process and company once, and the helpers read further rows from DBInvOne. The
 * helpers share the mutable _eventoProrrogacao: ObterNumSeqEvento and ObterNumSeqConsulta write
 * NumSeqEvent and NumConsultas onto it. Later ID builders read those values, so the order of
 * evaluation inside each object initializer matters.
 */
using InvoiceOne.DI.Companies;
using InvoiceOne.DI.Events;
using InvoiceOne.DI.Settings;
using System.Collections.Generic;
using System.Linq;
using TaxOne.DI;
using TaxOne.Dominio;
using TaxOne.Dominio.Nfe.NotasFiscaisEletronicas;
using TaxOne.Dominio.Nfe.NotasFiscaisEletronicas.Sefaz;
using TaxOne.DI.Entidades;
using TaxOne.Sefaz;
using TaxOne.Tipos;
namespace InvoiceOne.DI.Processes;

public class InvoiceMapperEventProrrogacao
{
    private static readonly FormatacaoDeFusoHorario FormatarDeFusoHorario = new FormatacaoDeFusoHorario();
    readonly CompanySource _companySource;
    readonly EventProcessNfe _eventoProrrogacao;
    readonly Process _process;
    private readonly Assinador _assinador = new Assinador();
    /// <summary>
    /// Used only by ObterRequisicao to regenerate the NF-e XML for a process.
    /// </summary>
    readonly InvoiceMapper400 _mapper = new InvoiceMapper400(false);
    public InvoiceMapperEventProrrogacao(EventProcessNfe pEventoProrroga)
    {
        _eventoProrrogacao = pEventoProrroga;
        // Process is looked up by the event's ProcessBatchId. Its KeyNfe and ProtocolNumber feed
        // the IDs and protocols built below.
        _process = DBInvOne.GetByKey<Process>(_eventoProrrogacao.ProcessBatchId, "Processo");
        _companySource = new CompanySourceService().GetByKey(_eventoProrrogacao.CompanyId);
    }
    public DadosProrrogacaoIcms ObterEvento()
    {
        if (_eventoProrrogacao.EhEnvioCancel)
        {
            // Cancel branch. Initializers run top to bottom, so NumSeqEvento (which refreshes
            // NumSeqEvent) runs before ObterIdPedidoCancel reads it. IdDoPedidoCancelamento
            // carries the original event's ID. Uf takes the first two characters of IbgeCode, so
            // "3550308" gives 35.
            return new DadosProrrogacaoIcms()
            {
                Uf = _companySource.IbgeCode.Substring(0, 2).To<short>(),
                Protocolo = ObterProtocoloProrrogaAutorizado(),
                NumSeqEvento = ObterNumSeqEvento(),
                IdDoPedido = ObterIdPedidoCancel(),
                IdDoPedidoCancelamento = ObterIdEvento(),
                EhEnvioCancel = _eventoProrrogacao.EhEnvioCancel,
                TipoEvento = ObterTipoEvento(),
                DescEvento = ObterDescricao()
            };
        }
        else
        {
            // Request branch: the protocol comes from the Process row, and the suspended items are
            // attached.
            return new DadosProrrogacaoIcms()
            {
                Uf = _companySource.IbgeCode.Substring(0, 2).To<short>(),
                Protocolo = _process.ProtocolNumber,
                ItensProrrogacaoIcms = ObterItensProrrogacao(),
                NumSeqEvento = ObterNumSeqEvento(),
                IdDoPedido = ObterIdEvento(),
                TipoEvento = ObterTipoEvento(),
                DescEvento = ObterDescricao()
            };
        }
    }
    /// <summary>
    /// A cancel returns 111502 when the enum is PedidoProrrogacao1Prazo or the raw EventTypeId is
    /// 3, otherwise 111503. A request returns 111500 for the first-deadline request and 111501 for
    /// anything else.
    /// </summary>
    private int ObterTipoEvento()
    {
        if (_eventoProrrogacao.EhEnvioCancel)
        {
            if ((_eventoProrrogacao.EventTypeEnum == EventTypeEnum.PedidoProrrogacao1Prazo) || (_eventoProrrogacao.EventTypeId == 3)) { return 111502; }
            else { return 111503; }
        }
        else
        {
            if (_eventoProrrogacao.EventTypeEnum == EventTypeEnum.PedidoProrrogacao1Prazo) { return 111500; }
            else { return 111501; }
        }
    }
    /// <summary>
    /// Returns 0 or 1 for requests and 2 or 3 for cancels. The query payload uses the fixed value
    /// 4.
    /// </summary>
    private int ObterDescricao()
    {
        if (_eventoProrrogacao.EhEnvioCancel)
        {
            if ((_eventoProrrogacao.EventTypeEnum == EventTypeEnum.PedidoProrrogacao1Prazo) || (_eventoProrrogacao.EventTypeEnum == EventTypeEnum.CancelamentoProrrogacao1Prazo)) { return 2; }
            else { return 3; }
        }
        else
        {
            return (_eventoProrrogacao.EventTypeEnum == EventTypeEnum.PedidoProrrogacao1Prazo) ? 0 : 1;
        }
    }
    /// <summary>
    /// Re-reads the event row by Id and DocEntry and copies its NumSeqEvent onto the in-memory
    /// event. If no row matches, FirstOrDefault yields null and the property access throws.
    /// </summary>
    private int ObterNumSeqEvento()
    {
        var _eventNumSeq = DBInvOne.GetAll<EventProcessNfe>(new KeyValuePair<string, object>(EventProcessNfe.FieldsName.Id, _eventoProrrogacao.Id),
                new KeyValuePair<string, object>(EventProcessNfe.FieldsName.DocEntry, _eventoProrrogacao.DocEntry)).FirstOrDefault();

        _eventoProrrogacao.NumSeqEvent = _eventNumSeq.NumSeqEvent;

        return _eventNumSeq.NumSeqEvent;
    }
    /// <summary>
    /// Loads the suspension item rows for this DocEntry and event Id. Each row becomes a 1-based
    /// item number plus a quantity formatted with no decimal places.
    /// </summary>
    private List<TaxOne.Dominio.Nfe.NotasFiscaisEletronicas.Sefaz.ItemProrrogacaoIcms> ObterItensProrrogacao()
    {
        return DBInvOne.GetAll<EventProcessSuspensaoIcmsItensNfe>(new KeyValuePair<string, object>(EventProcessSuspensaoIcmsItensNfe.FieldsName.DocEntry, _eventoProrrogacao.DocEntry),
                new KeyValuePair<string, object>(EventProcessSuspensaoIcmsItensNfe.FieldsName.EventId, _eventoProrrogacao.Id)).ToList().Select(item => new TaxOne.Dominio.Nfe.NotasFiscaisEletronicas.Sefaz.ItemProrrogacaoIcms
                {
                    ItemNum = ObterNumeroItemPelaLinha(item),
                    Quantidade = item.Quantidade.ToString("0")
                }).ToList();
    }

    private string ObterNumeroItemPelaLinha(EventProcessSuspensaoIcmsItensNfe item)
    {
        // Decimal addition turns a zero-based LineNum of 0 into "1".
        return (item.LineNum + 1M).ToString("0");
    }
    /// <summary>
    /// Refreshes NumSeqEvent first, then concatenates "ID", EventTypeId, KeyNfe and the two-digit
    /// sequence. A sequence of 3 ends the ID in "03".
    /// </summary>
    private string ObterIdEvento()
    {
        ObterNumSeqEvento();
        var tipoEvento = _eventoProrrogacao.EventTypeId;

        return string.Join("", "ID", tipoEvento, _process.KeyNfe, _eventoProrrogacao.NumSeqEvent.ToString("00"));
    }
    private string ObterIdPedidoCancel()
    {
        // Unlike ObterIdEvento, this does not reload NumSeqEvent. It uses whatever value the event
        // object already holds.
        int tipoEvento = (_eventoProrrogacao.EventTypeEnum == EventTypeEnum.PedidoProrrogacao1Prazo) || (_eventoProrrogacao.EventTypeEnum == EventTypeEnum.CancelamentoProrrogacao1Prazo) ? 111502 : 111503;
        return string.Join("", "ID", tipoEvento, _process.KeyNfe, _eventoProrrogacao.NumSeqEvent.ToString("00"));
    }
    private string ObterProtocoloProrrogaAutorizado()
    {
        // Returns the first non-empty protocol number in this event's history, or null when none
        // exists.
        return DBInvOne.GetAll<EventProcessHistNfe>(new KeyValuePair<string, object>(EventProcessHistNfe.FieldsName.EventId, _eventoProrrogacao.Id),
                new KeyValuePair<string, object>(EventProcessHistNfe.FieldsName.DocEntry, _eventoProrrogacao.DocEntry)).Where(c =>
                !string.IsNullOrEmpty(c.ProtocolNumber)).Select(c => c.ProtocolNumber).FirstOrDefault();
    }
    public DadosProrrogacaoIcms ObterConsultaEvento()
    {
        // A query payload: NumSeqEvento is the incremented query count, IdDoPedido identifies the
        // query itself, and IdParaConsulta identifies the event being queried.
        return new DadosProrrogacaoIcms()
        {
            Uf = _companySource.IbgeCode.Substring(0, 2).To<short>(),
            NumSeqEvento = ObterNumSeqConsulta(),
            IdDoPedido = ObterIdPedidoConsulta(),
            IdParaConsulta = _eventoProrrogacao.EhEnvioCancel ? ObterIdPedidoCancel() : ObterIdEvento(),
            DescEvento = 4,
            EhEnvioCancel = _eventoProrrogacao.EhEnvioCancel,
            TipoEvento = ObterTipoDeEventoParaConsulta(),
            TipoRespostaEvento = ObterTipoResposta(),
            ItensProrrogacaoIcms = ObterItensProrrogacao()
        };
    }
    /// <summary>
    /// Uses the same branching as ObterDescricao but returns 4115xx codes. The first-deadline
    /// request or cancel gives the even code.
    /// </summary>
    private int ObterTipoResposta()
    {
        if (_eventoProrrogacao.EhEnvioCancel)
        {
            if ((_eventoProrrogacao.EventTypeEnum == EventTypeEnum.PedidoProrrogacao1Prazo) || (_eventoProrrogacao.EventTypeEnum == EventTypeEnum.CancelamentoProrrogacao1Prazo)) { return 411502; }
            else { return 411503; }
        }
        else
        {
            if (_eventoProrrogacao.EventTypeEnum == EventTypeEnum.PedidoProrrogacao1Prazo) { return 411500; }
            else { return 411501; }
        }
    }
    private int ObterNumSeqConsulta()
    {
        var _eventNumSeq = DBInvOne.GetAll<EventProcessNfe>(new KeyValuePair<string, object>(EventProcessNfe.FieldsName.Id, _eventoProrrogacao.Id),
                new KeyValuePair<string, object>(EventProcessNfe.FieldsName.DocEntry, _eventoProrrogacao.DocEntry)).FirstOrDefault();

        // A stored count of null or zero starts at 1; otherwise it adds one, so 2 becomes 3. Only
        // the in-memory event is updated here.
        bool isZero = _eventNumSeq.NumConsultas.IsZeroOrNull();

        int numSeq = isZero ? 1 : _eventNumSeq.NumConsultas + 1;

        _eventoProrrogacao.NumConsultas = numSeq;

        return _eventoProrrogacao.NumConsultas;
    }
    private string ObterIdPedidoConsulta()
    {
        // The sequence suffix is always the literal "02", whatever the stored counts are.
        return string.Join("", "ID", ObterTipoDeEventoParaConsulta(), _process.KeyNfe, 2.ToString("00"));
    }
    private int ObterTipoDeEventoParaConsulta()
    {
        // Maps the four extension enums to 411500–411503. Any other value falls back to 411500.
        switch (_eventoProrrogacao.EventTypeEnum)
        {
            case EventTypeEnum.PedidoProrrogacao1Prazo: return 411500;
            case EventTypeEnum.PedidoProrrogacao2Prazo: return 411501;
            case EventTypeEnum.CancelamentoProrrogacao1Prazo: return 411502;
            case EventTypeEnum.CancelamentoProrrogacao2Prazo: return 411503;
            default: return 411500;
        }
    }
    public RequisicaoDaConsultaDoProtocolo ObterRequisicao(Process process, System.Security.Cryptography.X509Certificates.X509Certificate2 certificado, SettingCompany setting, NotaFiscalEletronica notaFiscalEletronica)
    {
        // Rebuilds the NF-e for the process and serializes it. The signature is applied to the
        // "infNFe" element inside "NFe".
        string conteudoDoXml = _mapper.GetNfe(process, false).ClasseParaXmlString();

        //assina o xml do documento a ser enviado:
        conteudoDoXml = _assinador.Assinar(certificado, conteudoDoXml, "NFe", "infNFe");

        var requisicao = new RequisicaoDaConsultaDoProtocolo(process.KeyNfe, certificado)
        {
            LoteDaNotaFiscalEletronica = notaFiscalEletronica,
            XmlDoEnvioAssinado = conteudoDoXml
        };

        // Same object viewed through the base type. The cUF, tpAmb, tipoDeEmissao, versao and
        // versaoSchema fields are copied from the loaded NotaFiscalEletronica.
        RequisicaoDaNfe requisicaoDaNfe = requisicao;
        requisicaoDaNfe.cUF = notaFiscalEletronica.ide_cUF;
        requisicaoDaNfe.tpAmb = notaFiscalEletronica.ide_tpAmb;
        requisicao.tipoDeEmissao = notaFiscalEletronica.ide_tpEmis;
        requisicaoDaNfe.versao = notaFiscalEletronica.versao;
        requisicaoDaNfe.versaoSchema = notaFiscalEletronica.versaoSchema;

        return requisicao;
    }
}
