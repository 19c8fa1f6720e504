using System;
using InvoiceOne.DI;
using InvoiceOne.DI.Processes;
using Nampula.DI.B1.Documents;

namespace InvoiceOne.Tests.Infra
{
    // A SAP A/R invoice (OINV/INV1, one line of one item without GTIN to one customer) of the test company and its NF-e queue entry
    // (Process, as TransNoticeNfe puts it there when SAP adds the document). Each call makes a new invoice and number,
    // or, given an invoice's DocEntry, one more queue entry for that invoice.
    public static class NotaDeTeste
    {
        private static int _docEntry;
        // NF-e numbers of this run (the SEFAZ stand-in remembers, while it runs, the numbers it authorised or disabled)
        private static readonly int Numeracao = (int)DateTime.Now.TimeOfDay.TotalSeconds * 100;

        public static Process Nova(int docEntry = 0)
        {
            var empresa = EmpresaDeTeste.Obter();
            var s = "\"" + BancoDeTeste.CompanyDb + "\".";
            var n = docEntry > 0 ? docEntry : ++_docEntry;
            if (docEntry == 0 && n == 1)
                BancoDeTeste.Sql(
                    // TaxOne's user fields on the items, which the mapper always reads
                    $"ALTER TABLE {s}\"OITM\" ADD \"U_TX_ExIpi\" VARCHAR(10), ADD \"U_TX_CodAnvi\" VARCHAR(20);" +
                    $"INSERT INTO {s}\"OCRD\" (\"CardCode\",\"CardName\",\"CardType\",\"E_Mail\",\"BillToDef\",\"ShipToDef\") VALUES ('C001','CLIENTE TESTE LTDA','C','cliente@teste.com.br','COBRANCA','ENTREGA');" +
                    $"INSERT INTO {s}\"CRD1\" (\"CardCode\",\"Address\",\"AdresType\",\"AddrType\",\"Street\",\"StreetNo\",\"Block\",\"ZipCode\",\"City\",\"County\",\"State\",\"Country\") VALUES " +
                    "('C001','COBRANCA','B','Rua','Rua das Flores','100','Centro','20010000','Rio de Janeiro','3304557','RJ','BR')," +
                    "('C001','ENTREGA','S','Rua','Rua das Flores','100','Centro','20010000','Rio de Janeiro','3304557','RJ','BR');" +
                    $"INSERT INTO {s}\"CRD7\" (\"CardCode\",\"Address\",\"AddrType\",\"TaxId0\",\"TaxId1\") VALUES ('C001','','S','33444555000172','ISENTO');" +
                    $"INSERT INTO {s}\"OCNT\" (\"AbsId\",\"Code\",\"Name\",\"State\",\"Country\",\"IbgeCode\") VALUES (3304557,'3304557','Rio de Janeiro','RJ','BR','3304557');" +
                    $"INSERT INTO {s}\"OITM\" (\"ItemCode\",\"ItemName\",\"ItemClass\",\"NCMCode\",\"ProductSrc\") VALUES ('I001','PRODUTO TESTE','2',1,0);" +
                    $"INSERT INTO {s}\"ONCM\" (\"AbsEntry\",\"NcmCode\",\"Descrip\") VALUES (1,'84713012','Computadores');" +
                    $"INSERT INTO {s}\"OCFP\" (\"AbsEntry\",\"Code\",\"Descrip\") VALUES (1,'6102','Venda de mercadoria adquirida');" +
                    // TaxOne's BACEN code of SAP's country BR
                    "INSERT INTO \"SBO_TaxOne\".\"BacenCountry\" (\"Id\",\"Name\",\"BacenCode\") VALUES ('BR','Brasil','1058');" +
                    $"INSERT INTO {s}\"OUSG\" (\"ID\",\"Usage\",\"Descr\") VALUES (1,'Venda','Venda de mercadoria');");
            if (docEntry == 0)
                BancoDeTeste.Sql(
                    $"INSERT INTO {s}\"OINV\" (\"DocEntry\",\"DocNum\",\"CANCELED\",\"DocStatus\",\"ObjType\",\"DocDate\",\"DocDueDate\",\"TaxDate\",\"DocTime\",\"CardCode\",\"CardName\",\"DocTotal\",\"Serial\",\"SeriesStr\",\"Model\",\"PayToCode\",\"ShipToCode\",\"WeightUnit\") " +
                    $"VALUES ({n},{n},'N','O','13',CURRENT_DATE,CURRENT_DATE,CURRENT_DATE,1000,'C001','CLIENTE TESTE LTDA',100,{Numeracao + n},'1',39,'COBRANCA','ENTREGA',3);" +
                    $"INSERT INTO {s}\"INV1\" (\"DocEntry\",\"LineNum\",\"ObjType\",\"ItemCode\",\"Dscription\",\"Quantity\",\"Price\",\"PriceBefDi\",\"LineTotal\",\"Usage\",\"CFOPCode\",\"CSTCode\",\"CSTfIPI\",\"CSTfPIS\",\"CSTfCOFINS\",\"unitMsr\",\"DocDate\") " +
                    $"VALUES ({n},0,'13','I001','PRODUTO TESTE',1,100,100,100,1,'6102','0.00','53','07','07','UN',CURRENT_DATE);" +
                    $"INSERT INTO {s}\"INV12\" (\"DocEntry\",\"ObjectType\",\"Incoterms\") VALUES ({n},'13','9');");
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
    }
}
