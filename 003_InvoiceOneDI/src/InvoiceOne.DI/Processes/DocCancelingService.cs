/*
 * Loads a document from the company database through B1Helper and decides the result from two of
 * its columns.
 */
using System;
using InvoiceOne.DI.Settings;
using Nampula.DI.B1.Helpers;
using TaxOne.DI.Entidades;

namespace InvoiceOne.DI.Processes
{
    public class DocCancelingService
    {
        public bool WasCanceledOnSap(Process doc, Entidade entity)
        {
            var sapDocItem = (Nampula.DI.TableAdapter)B1Helper.GetDocument(doc.DocEntry, (Nampula.DI.B1.Documents.eDocumentObjectType)doc.DocType, entity.CompanyDb);
            var haveCanceledLogic = sapDocItem.Collumns["CANCELED"].Value.ToString();
            // True only when DocStatus is "C" and CANCELED is anything but "Y".
            return sapDocItem.Collumns["DocStatus"].Value.ToString().Equals("C") && !haveCanceledLogic.Equals("Y");
        }
    }
}
