/*
 * Writes history records for a received document. Event history (DocReceivedEventHist) can carry
 * compressed sent and returned XML, while status history (DocReceivedHist) carries only a status
 * and text. Each public method fills the record's fields and passes it to a private static
 * overload, which stamps local time, machine name and the connection's user name before calling
 * Add. Before each new event record is added, the older event records for the same document are
 * pruned.
 */
using Nampula.DI;
using System;
using TaxOne.Tipos;

namespace InvoiceOne.DI.Importers.Infra
{
    public class ReceivedHistStore
    {
        public DocReceivedEventHist AddHistoricEventBy(int docReceivedId, string text, DocReceivedStatusEnum statusEnum, DocReceivedEventEnum eventEnum, string cdNsu, string xmlEnv, string xmlRet, string protocoloEvento = "", string codigoEvento = "")
        {
            // Pruning runs before the new record is built, so the record created here is never
            // among those deleted.
            ValidarHistoricoDoEvento(docReceivedId);

            var docHis = DBInvOne.CreateObject<DocReceivedEventHist>();
            docHis.DocReceivedId = docReceivedId;
            docHis.StatusIdEnum = statusEnum;
            // A null cdNsu is stored as an empty string.
            docHis.CdNsu = string.IsNullOrEmpty(cdNsu) ? string.Empty : cdNsu;
            docHis.EventIdEnum = eventEnum;
            docHis.Hist = text;

            if (!String.IsNullOrEmpty(xmlEnv))
            {
                // Only non-empty XML is compressed with ZipStr; otherwise the field is left unset.
                docHis.XmlFileEnv = xmlEnv.ZipStr();

            }

            if (!String.IsNullOrEmpty(xmlRet))
            {
                docHis.XmlFileRet = xmlRet.ZipStr();

            }

            if (!String.IsNullOrEmpty(protocoloEvento))
            {
                docHis.ProtocoloEvento = protocoloEvento;
            }

            if (!string.IsNullOrEmpty(codigoEvento))
            {
                // Converted to int with To<int>, and only when the text is non-empty.
                docHis.CodigoDoEvento = codigoEvento.To<int>();
            }

            return AddHistoricEventBy(docHis);
        }

        private void ValidarHistoricoDoEvento(int docReceivedId)
        {
            var docReceivedHist = DBInvOne.CreateObject<DocReceivedEventHist>();
            // Fetches at most 6 rows. Only when 6 come back (Count > 5) are all of them marked
            // deleted and saved. With 5 or fewer, nothing is removed.
            var query = new TableQuery(docReceivedHist, false) { Top = 6 };
            query.Where.Add(new QueryParam(docReceivedHist.Collumns[DocReceivedEventHist.FieldsName.DocReceivedId], docReceivedId));
            var histLista = docReceivedHist.FillCollection<DocReceivedEventHist>(query);

            if (histLista.Count > 5)
            {
                histLista.ForEach(c => c.StateRecord = eState.eStateDeleted);
                DBInvOne.Save(histLista);
            }

        }

        private static DocReceivedEventHist AddHistoricEventBy(DocReceivedEventHist docHis)
        {
            // Uses local time, not UTC.
            docHis.DateAdd = DateTime.Now;
            docHis.Machine = Environment.MachineName;
            docHis.UserName = Connection.Instance.ConnectionParameter.UserName;

            docHis.Add();

            return docHis;
        }

        /// <summary>
        /// Unlike event history, status history is never pruned.
        /// </summary>
        public DocReceivedHist AddHistoricBy(int docReceivedId, string text, DocReceivedStatusEnum statusEnum)
        {
            var docHis = DBInvOne.CreateObject<DocReceivedHist>();
            docHis.DocReceivedId = docReceivedId;
            docHis.StatusIdEnum = statusEnum;
            docHis.Hist = text;
            return AddHistoricBy(docHis);
        }

        private static DocReceivedHist AddHistoricBy(DocReceivedHist docHis)
        {
            docHis.DateAdd = DateTime.Now;
            docHis.Machine = Environment.MachineName;
            docHis.UserName = Connection.Instance.ConnectionParameter.UserName;

            docHis.Add();

            return docHis;
        }
    }
}
