using System;
using System.Collections.Generic;
using InvoiceOne.DI;
using InvoiceOne.DI.Processes;
using InvoiceOne.DI.Settings;
using InvoiceOne.Tests.Infra;
using SAPbobsCOM;
using TaxOne.DI;
using TaxOne.DI.Entidades;
using TaxOne.DI.Sbo;
using Xunit;

namespace InvoiceOne.Tests.DI
{
    // SAP calls the company's SBO_SP_TransactionNotification when a document is added or cancelled; saving the settings
    // with the company's NF-e sequence (as the settings screen does) rewrites it to call DBInvOne's TransNoticeNfe.
    public class NotificacaoDoSapTests : IDisposable
    {
        private const int Sequencia = 70;
        private static Company _sap;
        private readonly List<int> _faturas = new List<int>();

        private Documents NovaFatura(int modelo)
        {
            if (_sap == null)
            {
                var empresa = EmpresaDeTeste.Obter();
                var setting = new SettingService().GetSetting();
                setting.SeqCodes.Add(new SettingCompanySeqCode { CompanyId = empresa.CompanyId, SeqCode = Sequencia });
                setting.Update();
                SboCompanyService.Instance.AddCompany(DBTaxOne.GetByKey<Entidade>(empresa.CompanyId, "Empresa"));
                _sap = SboCompanyService.Instance[empresa.CompanyDb];
            }
            var fatura = (Documents)_sap.GetBusinessObject(BoObjectTypes.oInvoices);
            fatura.CardCode = "C001";
            fatura.DocDate = DateTime.Today;
            fatura.SequenceCode = Sequencia;
            fatura.SequenceModel = modelo.ToString();
            fatura.Lines.ItemCode = "I001";
            fatura.Lines.Quantity = 1;
            Assert.Equal(0, fatura.Add());
            _faturas.Add(int.Parse(_sap.GetNewObjectKey()));
            fatura.GetByKey(_faturas[_faturas.Count - 1]);
            return fatura;
        }

        // status / model / cancelled of the NF-e queue entry of the invoice
        private static string Fila(int docEntry) => Convert.ToString(BancoDeTeste.Sql("SELECT \"StatusId\" || '/' || \"ModelId\" || '/' || \"IsCanceled\" " +
            $"FROM \"DBInvOne\".\"Process\" WHERE \"DocType\" = 13 AND \"DocEntry\" = {docEntry}"));

        // the invoices and their queue entries leave with the test (the other tests number their own invoices)
        public void Dispose()
        {
            if (_faturas.Count == 0)
                return;
            var faturas = string.Join(",", _faturas);
            BancoDeTeste.Sql($"DELETE FROM \"DBInvOne\".\"ProcessHist\" WHERE \"BatchId\" IN (SELECT \"BatchId\" FROM \"DBInvOne\".\"Process\" WHERE \"DocType\" = 13 AND \"DocEntry\" IN ({faturas}));" +
                $"DELETE FROM \"DBInvOne\".\"Process\" WHERE \"DocType\" = 13 AND \"DocEntry\" IN ({faturas});" +
                $"DELETE FROM \"{BancoDeTeste.CompanyDb}\".\"OINV\" WHERE \"DocEntry\" IN ({faturas}); DELETE FROM \"{BancoDeTeste.CompanyDb}\".\"INV1\" WHERE \"DocEntry\" IN ({faturas})");
        }

        [Fact]
        public void FaturaIncluidaNoSapEntraNaFilaDeEnvio()
        {
            Assert.Equal("1/55/false", Fila(NovaFatura(39).DocEntry));
        }

        [Fact]
        public void SoNfeEntraNaFilaECancelamentoNoSapPedeOCancelamentoDaAutorizada()
        {
            Assert.Equal("", Fila(NovaFatura(44).DocEntry));
            var fatura = NovaFatura(39);
            BancoDeTeste.Sql($"UPDATE \"DBInvOne\".\"Process\" SET \"StatusId\" = 4 WHERE \"DocType\" = 13 AND \"DocEntry\" = {fatura.DocEntry}");

            Assert.Equal(0, fatura.CreateCancellationDocument().Add());
            _faturas.Add(int.Parse(_sap.GetNewObjectKey()));
            Assert.Equal("8/55/true", Fila(fatura.DocEntry));
        }

        // O estorno da NF-e autorizada (tela de acompanhamento) inclui no SAP a devolução na sequência da fatura, sem modelo;
        // o SAP a põe na fila com o modelo da sequência (NFN1) e o estorno a marca como pedido de estorno.
        [Fact]
        public void EstornoDaFaturaAutorizadaPoeADevolucaoNaFilaComoPedidoDeEstorno()
        {
            BancoDeTeste.Sql($"INSERT INTO \"{BancoDeTeste.CompanyDb}\".\"NFN1\" VALUES ({Sequencia}, 'NF-e série 70', 39)");
            var fatura = NovaFatura(39).DocEntry;
            BancoDeTeste.Sql($"UPDATE \"DBInvOne\".\"Process\" SET \"StatusId\" = 4 WHERE \"DocType\" = 13 AND \"DocEntry\" = {fatura}");
            var empresa = EmpresaDeTeste.Obter();
            empresa.NfeGenerateChargeBack = true;
            empresa.Update();
            try
            {
                var lote = DBInvOne.GetByKey<Process>(Convert.ToInt64(BancoDeTeste.Sql($"SELECT \"BatchId\" FROM \"DBInvOne\".\"Process\" WHERE \"DocType\" = 13 AND \"DocEntry\" = {fatura}")));
                new ProcessService().SendToChargeBack(new List<Process> { lote }, "Estorno pedido pelo cliente");
                var devolucao = $"FROM \"DBInvOne\".\"Process\" WHERE \"DocType\" = 14 AND \"DocEntry\" = {_sap.GetNewObjectKey()}";
                Assert.Equal("21/true", BancoDeTeste.Sql("SELECT \"StatusId\" || '/' || \"IsChargeBack\" " + devolucao));
                BancoDeTeste.Sql($"DELETE FROM \"DBInvOne\".\"ProcessHist\" WHERE \"BatchId\" IN (SELECT \"BatchId\" {devolucao}); DELETE {devolucao}");
            }
            finally
            {
                empresa.NfeGenerateChargeBack = false;
                empresa.Update();
            }
        }

        // Entradas na fila incluídas sem lote, de documentos cujos tipo e número juntos dão os mesmos dígitos
        // (recebimento 20 nº 35 e adiantamento 203 nº 5), recebem lotes diferentes.
        [Fact]
        public void DocumentosDeTipoENumeroComOsMesmosDigitosRecebemLotesDiferentes()
        {
            var empresa = EmpresaDeTeste.Obter();
            var lotes = new List<long>();
            try
            {
                foreach (var (tipo, numero) in new[] { (20, 35), (203, 5) })
                {
                    var process = DBInvOne.CreateObject<Process>();
                    process.CompanyId = empresa.CompanyId;
                    process.DocType = tipo;
                    process.DocEntry = numero;
                    process.CreateDate = DateTime.Now;
                    process.Add();
                    lotes.Add(process.BatchId);
                }
                Assert.NotEqual(lotes[0], lotes[1]);
            }
            finally
            {
                BancoDeTeste.Sql("DELETE FROM \"DBInvOne\".\"Process\" WHERE \"DocType\" IN (20, 203)");
            }
        }
    }
}
