// Stand-in for the SAP Business One DI API (SAPbobsCOM): marketing documents (invoices, credit notes,
// drafts, ...). The header goes to the document's table (OINV, ORIN, ODRF, ...), the lines to its line
// table (INV1, ...), the tax extension and address extension to its table 12 (INV12, ...) when present.
using System;
using System.Collections.Generic;
using System.Linq;
using NpgsqlConnection = Npgsql.NpgsqlConnection;

namespace SAPbobsCOM
{
    public class Documents : BusinessObjectBase
    {
        private static readonly Dictionary<int, string> Tables = new Dictionary<int, string>
        {
            { 13, "INV" }, { 14, "RIN" }, { 15, "DLN" }, { 16, "RDN" }, { 17, "RDR" }, { 18, "PCH" }, { 19, "RPC" },
            { 20, "PDN" }, { 21, "RPD" }, { 22, "POR" }, { 23, "QUT" }, { 59, "IGN" }, { 60, "IGE" }, { 67, "WTR" },
            { 112, "DRF" }, { 163, "CPI" }, { 164, "CPV" }, { 165, "CSI" }, { 166, "CSV" }, { 203, "DPI" }, { 204, "DPO" },
            { 234000031, "RRR" }, { 234000032, "PRR" }, { 540000006, "PQT" }, { 1470000113, "PRQ" }
        };

        private readonly TaxExtension _extension;
        private Documents _cancelled;

        internal Documents(Company company, int objectType) : base(company, objectType, "O" + Suffix(objectType), "DocEntry")
        {
            Lines = new Document_Lines(Suffix(objectType) + "1");
            _extension = new TaxExtension(Suffix(objectType) + "12");
            AddressExtension = new AddressExtension(_extension);
            Installments = new Document_Installments(Suffix(objectType) + "6");
            Expenses = new DocumentsAdditionalExpenses(Suffix(objectType) + "3");
            DownPaymentsToDraw = new DownPaymentsToDraw(Suffix(objectType) + "9");
            // Only the lines and the tax extension are added to Children, so the installments,
            // additional expenses and down payments to draw are not saved with the document,
            // unlike SAP Business One, which stores them together with it.
            Children.Add(Lines);
            Children.Add(_extension);
        }

        private static string Suffix(int objectType)
        {
            string suffix;
            if (!Tables.TryGetValue(objectType, out suffix))
            {
                throw new ArgumentException("Tipo de objeto [" + objectType + "] não é um documento");
            }

            return suffix;
        }

        public int DocEntry => Header.I("DocEntry");
        public int DocNum => Header.I("DocNum");
        public string CardCode { get => Header.S("CardCode"); set => Header["CardCode"] = value; }
        public string CardName { get => Header.S("CardName"); set => Header["CardName"] = value; }
        public DateTime DocDate { get => Header.T("DocDate"); set => Header["DocDate"] = value; }
        public DateTime DocDueDate { get => Header.T("DocDueDate"); set => Header["DocDueDate"] = value; }
        public DateTime TaxDate { get => Header.T("TaxDate"); set => Header["TaxDate"] = value; }
        public string DocCurrency { get => Header.S("DocCur"); set => Header["DocCur"] = value; }
        public double DocRate { get => Header.D("DocRate"); set => Header["DocRate"] = value; }
        public string Comments { get => Header.S("Comments"); set => Header["Comments"] = value; }
        public string JournalMemo { get => Header.S("JrnlMemo"); set => Header["JrnlMemo"] = value; }
        public string NumAtCard { get => Header.S("NumAtCard"); set => Header["NumAtCard"] = value; }
        public string OpeningRemarks { get => Header.S("Header"); set => Header["Header"] = value; }
        public string ClosingRemarks { get => Header.S("Footer"); set => Header["Footer"] = value; }
        public int PaymentGroupCode { get => Header.I("GroupNum"); set => Header["GroupNum"] = value; }
        public string PaymentMethod { get => Header.S("PeyMethod"); set => Header["PeyMethod"] = value; }
        public int SalesPersonCode { get => Header.I("SlpCode"); set => Header["SlpCode"] = value; }
        public string Project { get => Header.S("Project"); set => Header["Project"] = value; }
        public string PayToCode { get => Header.S("PayToCode"); set => Header["PayToCode"] = value; }
        public string ShipToCode { get => Header.S("ShipToCode"); set => Header["ShipToCode"] = value; }
        public int SequenceCode { get => Header.I("SeqCode"); set => Header["SeqCode"] = value; }
        public int SequenceSerial { get => Header.I("Serial"); set => Header["Serial"] = value; }
        public string SeriesString { get => Header.S("SeriesStr"); set => Header["SeriesStr"] = value; }
        public string SubSeriesString { get => Header.S("SubStr"); set => Header["SubStr"] = value; }
        public string SequenceModel { get => Header.S("Model"); set => Header["Model"] = value; }
        public int BPL_IDAssignedToInvoice { get => Header.I("BPLId"); set => Header["BPLId"] = value; }
        public int AttachmentEntry { get => Header.I("AtcEntry"); set => Header["AtcEntry"] = value; }
        public int NumberOfInstallments { get => Header.I("Installmnt"); set => Header["Installmnt"] = value; }

        public BoObjectTypes DocObjectCode
        {
            get => (BoObjectTypes)(Header.Has("ObjType") ? Header.I("ObjType") : ObjectType);
            set => Header["ObjType"] = ((int)value).ToString();
        }

        // Reopening is what the next Update does: the document is open again.
        public BoYesNoEnum ReopenManuallyClosedOrCanceledDocument
        {
            get => Header.S("DocStatus") == "O" ? BoYesNoEnum.tYES : BoYesNoEnum.tNO;
            set
            {
                if (value == BoYesNoEnum.tYES)
                {
                    Header["DocStatus"] = "O";
                }
            }
        }

        public Document_Lines Lines { get; }
        public TaxExtension TaxExtension => _extension;
        public AddressExtension AddressExtension { get; }
        public Document_Installments Installments { get; }
        public DocumentsAdditionalExpenses Expenses { get; }
        public DownPaymentsToDraw DownPaymentsToDraw { get; }

        public bool GetByKey(int DocEntry)
        {
            return Load(DocEntry);
        }

        public int Remove()
        {
            return Delete();
        }

        public int Cancel()
        {
            Header["CANCELED"] = "Y";
            Header["DocStatus"] = "C";
            return Update("C");
        }

        public int Close()
        {
            Header["DocStatus"] = "C";
            return Update("L");
        }

        // The cancellation document: a copy of the header and lines; adding it marks this one as cancelled (SAP's
        // notification: A for the cancellation document, C for this one).
        public Documents CreateCancellationDocument()
        {
            if (DocEntry == 0)
            {
                Company.SetError(-5002, "Documento não carregado");
                return null;
            }

            var cancellation = new Documents(Company, ObjectType) { _cancelled = this };
            cancellation.Header = Header.Copy();
            cancellation.Header.Remove("DocEntry");
            cancellation.Header.Remove("DocNum");
            cancellation.Header["CANCELED"] = "C";
            cancellation.Header["DocStatus"] = "C";
            cancellation.Lines.Load(Lines.Rows.ConvertAll(r => r.Copy()));
            return cancellation;
        }

        // Documentos em que a mercadoria entra na empresa (compras e devoluções de vendas): o CFOP da utilização é o de entrada.
        private static readonly int[] Entradas = { 14, 16, 18, 20, 22, 59, 163, 204 };

        // Devoluções: a linha baseada em outro documento leva a quantidade que ainda se pode devolver dele (OpenCreQty).
        private static readonly int[] Devolucoes = { 14, 16, 19, 21 };

        // O que o SAP preenche ao incluir o documento: aberto e não cancelado, o nome do parceiro (OCRD), a hora da inclusão,
        // a versão do SAP da empresa que o criou (CINF.Version 1000040 = "10.00.04"), a unidade de peso padrão da empresa
        // (OADM); nas linhas o tipo de objeto do documento, a descrição do item (OITM.ItemName), na linha baseada em outro
        // documento (BaseType, BaseEntry, BaseLine) o preço, o desconto e a quantidade em aberto da linha base, a utilização
        // principal do parceiro (OCRD.MainUsage) e o CFOP dessa utilização (OUSG: de entrada ou de saída, dentro do estado
        // da empresa (ADM1) ou fora dele, pelo estado do endereço de entrega do parceiro) quando a linha não os traz, a
        // data, a situação aberta, o preço, o total (quantidade x preço) e as quantidades em aberto; o total do documento
        // e o valor da nota fiscal (NfeValue), o mesmo total.
        internal override void Adding(NpgsqlConnection connection)
        {
            Default(Header, "CANCELED", "N");
            Default(Header, "DocStatus", "O");
            Default(Header, "DocTime", DateTime.Now.Hour * 100 + DateTime.Now.Minute);
            var versao = Convert.ToInt32(Company.Database.Scalar(connection, "SELECT COALESCE(MAX(\"Version\"), 0) FROM " + Company.Database.Table("CINF")));
            Default(Header, "VersionNum", string.Format("{0}.{1}0.{2:D2}", versao / 100000, versao / 10000 % 10, versao % 10000 / 10));
            if (Company.Database.Columns(connection, "OADM").ContainsKey("WeightUnit"))
            {
                Default(Header, "WeightUnit", Company.Database.Scalar(connection, "SELECT \"WeightUnit\" FROM " + Company.Database.Table("OADM")));
            }

            // na sequência de notas fiscais (SeqCode) o documento sem número leva o próximo dela
            if (Header.I("SeqCode") != 0 && Header.I("Serial") == 0)
            {
                Header["Serial"] = Convert.ToInt32(Company.Database.Scalar(connection, "SELECT COALESCE(MAX(\"Serial\"), 0) + 1 FROM " + Company.Database.Table(HeaderTable) + " WHERE \"SeqCode\" = @p0", Header.I("SeqCode")));
            }

            // o documento sem modelo de nota fiscal (ONFM) leva o da sua sequência (NFN1)
            Default(Header, "Model", Company.Database.Scalar(connection, "SELECT \"Model\" FROM " + Company.Database.Table("NFN1") + " WHERE \"SeqCode\" = @p0", Header.I("SeqCode")));

            var parceiro = Company.Database.Select(connection, "OCRD", "\"CardCode\" = @p0", Header.S("CardCode")).FirstOrDefault() ?? new SboRow();
            Default(Header, "CardName", parceiro["CardName"]);
            var entrega = Company.Database.Select(connection, "CRD1", "\"CardCode\" = @p0 AND \"Address\" = @p1 AND \"AdresType\" = 'S'",
                Header.S("CardCode"), Header.S("ShipToCode").Length > 0 ? Header.S("ShipToCode") : parceiro.S("ShipToDef")).FirstOrDefault() ?? new SboRow();
            var estado = Company.Database.Select(connection, "ADM1", "TRUE").FirstOrDefault()?.S("State") ?? "";
            var total = 0d;
            foreach (var row in Lines.Rows.Where(r => r.Names.Any(n => n != "DocEntry" && n != "LineNum")))
            {
                row["ObjType"] = Header.S("ObjType");
                Default(row, "Dscription", Company.Database.Select(connection, "OITM", "\"ItemCode\" = @p0", row.S("ItemCode")).FirstOrDefault()?["ItemName"]);
                var linhaBase = Tables.ContainsKey(row.I("BaseType")) ? Company.Database.Select(connection, Suffix(row.I("BaseType")) + "1",
                    "\"DocEntry\" = @p0 AND \"LineNum\" = @p1", row.I("BaseEntry"), row.I("BaseLine")).FirstOrDefault() : null;
                if (linhaBase != null)
                {
                    Default(row, "PriceBefDi", linhaBase["PriceBefDi"]);
                    Default(row, "DiscPrcnt", linhaBase["DiscPrcnt"]);
                    Default(row, "Quantity", linhaBase[Devolucoes.Contains(Header.I("ObjType")) ? "OpenCreQty" : "OpenQty"]);
                }

                Default(row, "Usage", parceiro["MainUsage"]);
                var utilizacao = row.S("Usage").Length > 0 ? Company.Database.Select(connection, "OUSG", "\"ID\" = @p0", row.I("Usage")).FirstOrDefault() : null;
                if (utilizacao != null)
                {
                    Default(row, "CFOPCode", utilizacao[(Entradas.Contains(Header.I("ObjType")) ? "CFOPI" : "CFOPO") + (entrega.S("State") == estado ? "IS" : "OS")]);
                }

                Default(row, "DocDate", Header["DocDate"]);
                Default(row, "LineStatus", "O");
                Default(row, "Price", row.Has("PriceBefDi") ? row.D("PriceBefDi") * (1 - row.D("DiscPrcnt") / 100) : row.Has("LineTotal") && row.D("Quantity") != 0 ? row.D("LineTotal") / row.D("Quantity") : 0);
                Default(row, "PriceBefDi", row["Price"]);
                Default(row, "LineTotal", Math.Round(row.D("Quantity") * row.D("Price"), 2));
                Default(row, "OpenQty", row["Quantity"]);
                Default(row, "OpenCreQty", row["Quantity"]);
                total += row.D("LineTotal");
            }

            // This total carries no tax, unlike SAP Business One, where DocTotal also includes the
            // tax of the lines and expenses.
            Default(Header, "DocTotal", total + Expenses.Rows.Sum(r => r.D("LineTotal")) - Header.D("DiscSum"));
            Default(Header, "NfeValue", Header["DocTotal"]);
        }

        private static void Default(SboRow row, string name, object value)
        {
            if (row.S(name).Length == 0)
            {
                row[name] = value;
            }
        }

        internal override void Added(NpgsqlConnection connection)
        {
            if (_cancelled == null)
            {
                return;
            }

            var original = new SboRow();
            original["DocEntry"] = _cancelled.DocEntry;
            original["CANCELED"] = "Y";
            original["DocStatus"] = "C";
            Company.Database.Update(connection, HeaderTable, original, new[] { "DocEntry" });
            Notify(connection, "C", _cancelled.DocEntry);
        }
    }

    public class Document_Lines : SboLines
    {
        private readonly Dictionary<SboRow, object[]> _subLines = new Dictionary<SboRow, object[]>();

        internal Document_Lines(string table) : base(table)
        {
        }

        public int LineNum => Row.I("LineNum");
        public string ItemCode { get => Row.S("ItemCode"); set => Row["ItemCode"] = value; }
        public string ItemDescription { get => Row.S("Dscription"); set => Row["Dscription"] = value; }
        public double Quantity { get => Row.D("Quantity"); set => Row["Quantity"] = value; }
        public double UnitPrice { get => Row.D("PriceBefDi"); set => Row["PriceBefDi"] = value; }
        public double LineTotal { get => Row.D("LineTotal"); set => Row["LineTotal"] = value; }
        public string Currency { get => Row.S("Currency"); set => Row["Currency"] = value; }
        public double Rate { get => Row.D("Rate"); set => Row["Rate"] = value; }
        public string WarehouseCode { get => Row.S("WhsCode"); set => Row["WhsCode"] = value; }
        public string TaxCode { get => Row.S("TaxCode"); set => Row["TaxCode"] = value; }
        public string CFOPCode { get => Row.S("CFOPCode"); set => Row["CFOPCode"] = value; }
        public string CSTCode { get => Row.S("CSTCode"); set => Row["CSTCode"] = value; }
        public string CSTforCOFINS { get => Row.S("CSTfCOFINS"); set => Row["CSTfCOFINS"] = value; }
        public string CSTforPIS { get => Row.S("CSTfPIS"); set => Row["CSTfPIS"] = value; }
        public string CSTforIPI { get => Row.S("CSTfIPI"); set => Row["CSTfIPI"] = value; }
        public string Usage { get => Row.S("Usage"); set => Row["Usage"] = value; }
        public BoDocLineType LineType { get => Row.S("LineType") == "A" ? BoDocLineType.dlt_Alternative : BoDocLineType.dlt_Regular; set => Row["LineType"] = value == BoDocLineType.dlt_Alternative ? "A" : "R"; }
        public int BaseEntry { get => Row.I("BaseEntry"); set => Row["BaseEntry"] = value; }
        public int BaseLine { get => Row.I("BaseLine"); set => Row["BaseLine"] = value; }
        public int BaseType { get => Row.I("BaseType"); set => Row["BaseType"] = value; }
        public string AccountCode { get => Row.S("AcctCode"); set => Row["AcctCode"] = value; }
        public string CostingCode { get => Row.S("OcrCode"); set => Row["OcrCode"] = value; }
        public string CostingCode2 { get => Row.S("OcrCode2"); set => Row["OcrCode2"] = value; }
        public string CostingCode3 { get => Row.S("OcrCode3"); set => Row["OcrCode3"] = value; }
        public string CostingCode4 { get => Row.S("OcrCode4"); set => Row["OcrCode4"] = value; }
        public string CostingCode5 { get => Row.S("OcrCode5"); set => Row["OcrCode5"] = value; }
        public string ProjectCode { get => Row.S("Project"); set => Row["Project"] = value; }
        public string MeasureUnit { get => Row.S("unitMsr"); set => Row["unitMsr"] = value; }
        public double UnitsOfMeasurment { get => Row.D("NumPerMsr"); set => Row["NumPerMsr"] = value; }
        public int UoMEntry { get => Row.I("UomEntry"); set => Row["UomEntry"] = value; }
        public int AgreementNo { get => Row.I("AgrNo"); set => Row["AgrNo"] = value; }
        public BoYesNoEnum DistributeExpense { get => Row.YN("DistribExp"); set => Row["DistribExp"] = SboRow.YN(value); }
        public BoYesNoEnum WTLiable { get => Row.YN("WtLiable"); set => Row["WtLiable"] = SboRow.YN(value); }

        public UserFields UserFields => new UserFields(Row);

        // Batches, serial numbers, withholding taxes and expenses of a line stay with the object (not written).
        private T Sub<T>(int index, Func<T> create) where T : class
        {
            object[] subLines;
            if (!_subLines.TryGetValue(Row, out subLines))
            {
                _subLines[Row] = subLines = new object[4];
            }

            return (T)(subLines[index] ?? (subLines[index] = create()));
        }

        public BatchNumbers BatchNumbers => Sub(0, () => new BatchNumbers());
        public SerialNumbers SerialNumbers => Sub(1, () => new SerialNumbers());
        public WithholdingTaxLines WithholdingTaxLines => Sub(2, () => new WithholdingTaxLines());
        public Document_LinesAdditionalExpenses Expenses => Sub(3, () => new Document_LinesAdditionalExpenses());
    }

    public class TaxExtension : SboLines
    {
        internal TaxExtension(string table) : base(table)
        {
        }

        public string NFRef { get => Row.S("NfRef"); set => Row["NfRef"] = value; }
        public int MainUsage { get => Row.I("MainUsage"); set => Row["MainUsage"] = value; }
        public string Carrier { get => Row.S("Carrier"); set => Row["Carrier"] = value; }
        public string Brand { get => Row.S("Brand"); set => Row["Brand"] = value; }
        public string Incoterms { get => Row.S("Incoterms"); set => Row["Incoterms"] = value; }
        public double GrossWeight { get => Row.D("GrsWeight"); set => Row["GrsWeight"] = value; }
        public double NetWeight { get => Row.D("NetWeight"); set => Row["NetWeight"] = value; }
        public string PackDescription { get => Row.S("PackDesc"); set => Row["PackDesc"] = value; }
        public int PackQuantity { get => Row.I("QoP"); set => Row["QoP"] = value; }
        public int ShipUnitNo { get => Row.I("PackNum"); set => Row["PackNum"] = value; }
        public string TaxId1 { get => Row.S("TaxId1"); set => Row["TaxId1"] = value; }
        public string Vehicle { get => Row.S("Vehicle"); set => Row["Vehicle"] = value; }
        public string VehicleState { get => Row.S("VidState"); set => Row["VidState"] = value; }
    }

    // The bill-to address of the document: columns of the same row as the tax extension (table 12).
    public class AddressExtension
    {
        private readonly TaxExtension _extension;

        internal AddressExtension(TaxExtension extension)
        {
            _extension = extension;
        }

        private SboRow Row => _extension.Row;

        public string BillToAddressType { get => Row.S("AddrTypeB"); set => Row["AddrTypeB"] = value; }
        public string BillToBlock { get => Row.S("BlockB"); set => Row["BlockB"] = value; }
        public string BillToBuilding { get => Row.S("BuildingB"); set => Row["BuildingB"] = value; }
        public string BillToCity { get => Row.S("CityB"); set => Row["CityB"] = value; }
        public string BillToCountry { get => Row.S("CountryB"); set => Row["CountryB"] = value; }
        public string BillToCounty { get => Row.S("CountyB"); set => Row["CountyB"] = value; }
        public string BillToState { get => Row.S("StateB"); set => Row["StateB"] = value; }
        public string BillToStreet { get => Row.S("StreetB"); set => Row["StreetB"] = value; }
        public string BillToStreetNo { get => Row.S("StreetNoB"); set => Row["StreetNoB"] = value; }
        public string BillToZipCode { get => Row.S("ZipCodeB"); set => Row["ZipCodeB"] = value; }
    }

    public class Document_Installments : SboLines
    {
        internal Document_Installments(string table) : base(table)
        {
        }

        public DateTime DueDate { get => Row.T("DueDate"); set => Row["DueDate"] = value; }
        public double Percentage { get => Row.D("InstPrcnt"); set => Row["InstPrcnt"] = value; }
        public double Total { get => Row.D("InsTotal"); set => Row["InsTotal"] = value; }

        public UserFields UserFields => new UserFields(Row);
    }

    public class DocumentsAdditionalExpenses : SboLines
    {
        internal DocumentsAdditionalExpenses(string table) : base(table)
        {
        }

        public int ExpenseCode { get => Row.I("ExpnsCode"); set => Row["ExpnsCode"] = value; }
        public double LineTotal { get => Row.D("LineTotal"); set => Row["LineTotal"] = value; }
        public string TaxCode { get => Row.S("TaxCode"); set => Row["TaxCode"] = value; }
        public int BaseDocEntry { get => Row.I("BaseAbsEnt"); set => Row["BaseAbsEnt"] = value; }
        public int BaseDocLine { get => Row.I("BaseLnNum"); set => Row["BaseLnNum"] = value; }
        public int BaseDocType { get => Row.I("BaseType"); set => Row["BaseType"] = value; }
    }

    public class DownPaymentsToDraw : SboLines
    {
        internal DownPaymentsToDraw(string table) : base(table)
        {
        }

        public int DocEntry { get => Row.I("BaseAbs"); set => Row["BaseAbs"] = value; }
        public double AmountToDraw { get => Row.D("DrawnSum"); set => Row["DrawnSum"] = value; }
    }

    public class Document_LinesAdditionalExpenses : SboLines
    {
        internal Document_LinesAdditionalExpenses() : base("INV2")
        {
        }

        public int ExpenseCode { get => Row.I("ExpnsCode"); set => Row["ExpnsCode"] = value; }
        public double LineTotal { get => Row.D("LineTotal"); set => Row["LineTotal"] = value; }
        public string TaxCode { get => Row.S("TaxCode"); set => Row["TaxCode"] = value; }
        public int BaseGroup { get => Row.I("BaseGroup"); set => Row["BaseGroup"] = value; }
    }

    public class BatchNumbers : SboLines
    {
        internal BatchNumbers() : base("IBT1")
        {
        }

        public string BatchNumber { get => Row.S("BatchNum"); set => Row["BatchNum"] = value; }
        public DateTime ExpiryDate { get => Row.T("ExpDate"); set => Row["ExpDate"] = value; }
        public DateTime ManufacturingDate { get => Row.T("PrdDate"); set => Row["PrdDate"] = value; }
        public double Quantity { get => Row.D("Quantity"); set => Row["Quantity"] = value; }
    }

    public class SerialNumbers : SboLines
    {
        internal SerialNumbers() : base("SRI1")
        {
        }

        public int SystemSerialNumber { get => Row.I("SysSerial"); set => Row["SysSerial"] = value; }
    }

    public class WithholdingTaxLines : SboLines
    {
        internal WithholdingTaxLines() : base("INV5")
        {
        }

        public string WTCode { get => Row.S("WTCode"); set => Row["WTCode"] = value; }
        public double TaxableAmount { get => Row.D("TaxbleAmnt"); set => Row["TaxbleAmnt"] = value; }
        public double WTAmount { get => Row.D("WTAmnt"); set => Row["WTAmnt"] = value; }
    }
}
