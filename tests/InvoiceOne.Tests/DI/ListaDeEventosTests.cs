/*
 * Saves a correction-letter event for a new test NF-e. It then checks that EventProcessSearch,
 * filtered by company, company database and batch, returns that event joined to the SAP document's
 * object type and the partner's tax id.
 */
using System;
using System.Data;
using System.Linq;
using InvoiceOne.DI;
using InvoiceOne.DI.Events;
using InvoiceOne.DI.Processes;
using InvoiceOne.Tests.Infra;
using Xunit;

namespace InvoiceOne.Tests.DI
{
    // A lista da administração de eventos ("Listar"): EventProcessSearch junta o evento à NF-e, ao documento do SAP e ao parceiro.
    public class ListaDeEventosTests
    {
        [Fact]
        public void ListarTrazOEventoComODocumentoEOParceiro()
        {
            var nota = NotaDeTeste.Nova();
            DBInvOne.Save(new EventProcessNfe
            {
                CompanyId = nota.CompanyId, ProcessBatchId = nota.BatchId, EventTypeEnum = EventTypeEnum.LetterCorrection,
                StatusEnum = ProcessStatusEnum.Process, DateHourEvent = DateTime.Now
            });

            var linhas = new EventProcessSearch().GetEventsByFilters(new EventFilters { CompanyId = nota.CompanyId, CompanyDb = BancoDeTeste.CompanyDb, BatchId = nota.BatchId });

            // Single fails the test if the filter returned no rows or more than one.
            var linha = linhas.AsEnumerable().Single();
            Assert.Equal(13, Convert.ToInt32(linha["ObjType"]));
            Assert.Equal("33444555000172", linha["TaxId0"]);
        }
    }
}
