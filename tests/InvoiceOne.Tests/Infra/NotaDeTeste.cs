using System;
using InvoiceOne.DI;
using InvoiceOne.DI.Processes;
using InvoiceOne.DI.Settings;
using Nampula.DI.B1.Documents;
using SAPbobsCOM;
using TaxOne.DI;
using TaxOne.DI.Entidades;
using TaxOne.DI.Sbo;

namespace InvoiceOne.Tests.Infra
{
    // A SAP A/R invoice (added through the DI API, one line of one item without GTIN to one customer) of the test company and its NF-e queue entry
    // (Process, as TransNoticeNfe puts it there when SAP adds the document). Each call makes a new invoice and number,
    // or, given an invoice's DocEntry, one more queue entry for that invoice.
    public static class NotaDeTeste
    {
        private static int _docEntry;
        private static bool _cadastrado;
        // NF-e numbers of this run (the SEFAZ stand-in remembers, while it runs, the numbers it authorised or disabled)
        private static readonly int Numeracao = (int)DateTime.Now.TimeOfDay.TotalSeconds * 100;

        public static Process Nova(int docEntry = 0)
        {
            var empresa = EmpresaDeTeste.Obter();
            var n = docEntry > 0 ? docEntry : ++_docEntry;
            Cadastrar();
            if (docEntry == 0)
                n = Incluir(empresa, Numeracao + n);
            var process = DBInvOne.CreateObject<Process>();
            process.BatchId = Convert.ToInt64(BancoDeTeste.Sql("SELECT COALESCE(MAX(\"BatchId\"), 0) + 1 FROM \"DBInvOne\".\"Process\""));
            process.CompanyId = empresa.CompanyId;
            process.DocType = (int)eDocumentObjectType.oInvoices;
            process.DocEntry = n;
            process.CreateDate = DateTime.Now;
            process.StatusIdEnum = ProcessStatusEnum.Process;
            process.ModelId = "55";
            process.LayoutVersion = "4.00";
            process.Add();
            return process;
        }

        // The customer C001 (Rio de Janeiro, utilização principal 1: venda) and the item I001 of the invoices, made once per run.
        public static void Cadastrar()
        {
            if (_cadastrado)
                return;
            _cadastrado = true;
            var s = "\"" + BancoDeTeste.CompanyDb + "\".";
            BancoDeTeste.Sql(
                $"INSERT INTO {s}\"OCRD\" (\"CardCode\",\"CardName\",\"CardType\",\"E_Mail\",\"BillToDef\",\"ShipToDef\",\"MainUsage\") VALUES ('C001','CLIENTE TESTE LTDA','C','cliente@teste.com.br','COBRANCA','ENTREGA',1);" +
                $"INSERT INTO {s}\"CRD1\" (\"CardCode\",\"Address\",\"AdresType\",\"AddrType\",\"Street\",\"StreetNo\",\"Block\",\"ZipCode\",\"City\",\"County\",\"State\",\"Country\") VALUES " +
                "('C001','COBRANCA','B','Rua','Rua das Flores','100','Centro','20010000','Rio de Janeiro','3304557','RJ','BR')," +
                "('C001','ENTREGA','S','Rua','Rua das Flores','100','Centro','20010000','Rio de Janeiro','3304557','RJ','BR');" +
                $"INSERT INTO {s}\"CRD7\" (\"CardCode\",\"Address\",\"AddrType\",\"TaxId0\",\"TaxId1\") VALUES ('C001','','S','33444555000172','ISENTO');" +
                $"INSERT INTO {s}\"OITM\" (\"ItemCode\",\"ItemName\",\"ItemClass\",\"NCMCode\",\"ProductSrc\") VALUES ('I001','PRODUTO TESTE','2',1,0);" +
                // TaxOne's BACEN code of SAP's country BR
                "INSERT INTO \"SBO_TaxOne\".\"BacenCountry\" (\"Id\",\"Name\",\"BacenCode\") VALUES ('BR','Brasil','1058');");
        }

        // The invoice as a SAP user enters it (customer, dates, sequence, a line of item, quantity and price, fiscal data),
        // added through the DI API: SAP fills its object types, status, totals and open quantities, a utilização e o CFOP das linhas.
        private static int Incluir(SettingCompany empresa, int numero)
        {
            SboCompanyService.Instance.AddCompany(DBTaxOne.GetByKey<Entidade>(empresa.CompanyId, "Empresa"));
            var sap = SboCompanyService.Instance[empresa.CompanyDb];
            var fatura = (Documents)sap.GetBusinessObject(BoObjectTypes.oInvoices);
            fatura.CardCode = "C001";
            fatura.CardName = "CLIENTE TESTE LTDA";
            fatura.DocDate = fatura.DocDueDate = fatura.TaxDate = DateTime.Today;
            fatura.SequenceSerial = numero;
            fatura.SeriesString = "1";
            fatura.SequenceModel = "39";
            fatura.PayToCode = "COBRANCA";
            fatura.ShipToCode = "ENTREGA";
            fatura.Lines.ItemCode = "I001";
            fatura.Lines.ItemDescription = "PRODUTO TESTE";
            fatura.Lines.Quantity = 1;
            fatura.Lines.UnitPrice = 100;
            fatura.Lines.CSTCode = "0.00";
            fatura.Lines.CSTforIPI = "53";
            fatura.Lines.CSTforPIS = "07";
            fatura.Lines.CSTforCOFINS = "07";
            fatura.Lines.MeasureUnit = "UN";
            fatura.TaxExtension.Incoterms = "9";
            if (fatura.Add() != 0)
                throw new InvalidOperationException(sap.GetLastErrorDescription());
            return int.Parse(sap.GetNewObjectKey());
        }
    }
}
