/*
 * Looks up a base document by its number for a received document. It tries each base type allowed
 * for the received document's type, in order, until one of them matches.
 */
using System;
using System.Linq;
using Nampula.DI;
using Nampula.DI.B1.Documents;
using TaxOne.Tipos;

namespace InvoiceOne.DI.Importers
{
    public partial class ImportService
    {
        // Pedido (xPed do XML, DocNum no SAP) nos documentos base do tipo do documento recebido:
        // Item1 = filial (BPLId) do pedido, Item2 = número interno (DocEntry); (0, 0) se não encontrado.
        public Tuple<int, int> ObterPedido(DocReceived docReceived, string pedido, bool somenteAbertos = true)
        {
            var naoEncontrado = Tuple.Create(0, 0);
            var docType = (eDocumentObjectType)docReceived.DocTypeId;
            var service = new DocTypeBaseService();

            // Rejected before any query: empty text, text that ExisteCaracter flags, a type
            // outside GetTargetDocs, or a number above Int32.MaxValue. The last guard keeps the
            // To<int> below from overflowing; for example, 3000000000 returns (0, 0).
            if (string.IsNullOrEmpty(pedido) || ExisteCaracter(pedido) || pedido.NoSimbols().To<long>() > Int32.MaxValue
                || !service.GetTargetDocs().Contains(docType))
                return naoEncontrado;

            var company = GetCompanyBy(docReceived.CompanyId);

            // The first base type in GetBaseDocsBy order that yields a hit wins, and later types
            // are not searched.
            foreach (var objType in service.GetBaseDocsBy(docType))
            {
                var doc = new Document(company.CompanyDb, objType);
                var filter = new TableQuery(doc, false);
                filter.Where.Add(new QueryParam(doc.Collumns[Document.FieldsName.DocNum], pedido.NoSimbols().To<int>()));
                if (somenteAbertos)
                    filter.Where.Add(new QueryParam(doc.Collumns[Document.FieldsName.DocStatus], DocStatus.ToDocStatusString(eDocStatus.Open)));
                if (!string.IsNullOrEmpty(docReceived.CardCode))
                    filter.Where.Add(new QueryParam(doc.Collumns[Document.FieldsName.CardCode], docReceived.CardCode));

                // Several matches can occur, for instance when CardCode is empty and does not
                // narrow the search; they resolve to the lowest DocEntry.
                var encontrado = doc.FillCollection<Document>(filter).OrderBy(c => c.DocEntry).FirstOrDefault();
                if (encontrado != null)
                    return Tuple.Create(encontrado.BPLId, encontrado.DocEntry);
            }

            return naoEncontrado;
        }
    }
}
