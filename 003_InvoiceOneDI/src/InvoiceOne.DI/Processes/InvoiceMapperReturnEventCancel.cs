/*
 * Turns cancellation event replies into new ProcessHist objects. DeserializeXml reads a
 * TRetEnvEvento reply, DeserializeXmlProcEvento reads a TProcEvento document, and GetNfeReturn
 * first loads the reply from a file. In both mappers the state comes from the StateIbgeCode row
 * keyed by cOrgao's enum name without "Item". A registration time equal to DateTime.MinValue is
 * replaced by the current local time. Nothing here saves the objects.
 */
using InvoiceOne.DI.Settings;
using NfeEventoCancel.Schemas;
using System;
using System.IO;
using System.Linq;
using TaxOne.DI;
using TaxOne.Dominio;
using TaxOne.Dominio.Nfe.NotasFiscaisEletronicas.Sefaz;
using TaxOne.Tipos;
namespace InvoiceOne.DI.Processes;

public class InvoiceMapperReturnEventCancel
{

    /// <summary>
    /// Throws with the batch id when the Process lookup returns null; otherwise the parsed history
    /// is returned unchanged.
    /// </summary>
    internal ProcessHist GetNfeReturn(string pFileName)
    {
        var conteudoDoXml = File.ReadAllText(pFileName);
        var processHist = DeserializeXml(conteudoDoXml, pFileName);

        if (DBInvOne.GetAll<Process>(new System.Collections.Generic.KeyValuePair<string, object>(Process.FieldsName.BatchId, processHist.BatchId)) == null)
            throw new Exception("Não encontrado processo com o lote [{0}]".Fmt(processHist.BatchId));

        return processHist;
    }

    /// <summary>
    /// When pFileName is omitted, FileName is stored as an empty string.
    /// </summary>
    internal ProcessHist DeserializeXml(string conteudo, string pFileName = null)
    {
        var serializer = new XmlSerializer<TRetEnvEvento>();
        var retorno = serializer.Deserialize(conteudo);
        var processHist = DBInvOne.CreateObject<ProcessHist>();

        // Only the first retEvento is mapped, and First throws if the list is empty.
        // Convert.ToInt64 throws if idLote is not numeric.
        var item = retorno.retEvento.First();
        processHist.BatchId = Convert.ToInt64(retorno.idLote);

        var stateIbge = DBInvOne.GetByKey<StateIbgeCode>(retorno.cOrgao.ToString().Replace("Item", ""));
        processHist.State = stateIbge.State;
        processHist.ReturnId = retorno.cStat.To<int>();
        processHist.Hist = retorno.xMotivo;
        processHist.KeyNfe = item.infEvento.chNFe;
        processHist.FileName = pFileName ?? string.Empty;
        processHist.DateReturn = (Convert.ToDateTime(item.infEvento.dhRegEvento) == DateTime.MinValue)
            ? DateTime.Now : Convert.ToDateTime(item.infEvento.dhRegEvento);
        processHist.ProtocolNumber = item.infEvento.nProt;


        return processHist;
    }
     /// <summary>
     /// Unlike DeserializeXml, this sets no BatchId or FileName. The state comes from the request
     /// part of the document and every other field from its response part.
     /// </summary>
     internal ProcessHist DeserializeXmlProcEvento(string conteudo)
    {
        var serializer = new XmlSerializer<TProcEvento>();
        var retorno = serializer.Deserialize(conteudo);
        var processHist = DBInvOne.CreateObject<ProcessHist>();

        var stateIbge = DBInvOne.GetByKey<StateIbgeCode>(retorno.evento.infEvento.cOrgao.ToString().Replace("Item", ""));
        processHist.State = stateIbge.State;
        processHist.ReturnId = retorno.retEvento.infEvento.cStat.To<int>();
        processHist.Hist = retorno.retEvento.infEvento.xMotivo;
        processHist.KeyNfe = retorno.retEvento.infEvento.chNFe;
        processHist.DateReturn = (Convert.ToDateTime(retorno.retEvento.infEvento.dhRegEvento) == DateTime.MinValue)
            ? DateTime.Now : Convert.ToDateTime(retorno.retEvento.infEvento.dhRegEvento);
        processHist.ProtocolNumber = retorno.retEvento.infEvento.nProt;


        return processHist;
    }
}
