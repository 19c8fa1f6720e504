/*
 * Maps the UnitMeasureBySupplier table through the TableAdapter base, with each column held in a
 * TableAdapterField and exposed by a typed property. The constructor attaches one validation
 * handler to both the add and update events. That handler rejects a record unless supplier and
 * item are set and at least one way of obtaining the supplier's unit or quantity is given. It then
 * runs the overwrite step, which, for new records only, finds a stored row with the same supplier,
 * item, company, vendor catalog and supplier unit and removes it, so the insert replaces it.
 */
using InvoiceOne.DI.Importers.SqlFunctions;
using Nampula.DI;
using System;
using System.Collections.Generic;
using System.Linq;

namespace InvoiceOne.DI.Importers
{
    public class UnitMeasureBySupplier : TableAdapter
    {
        /// <summary>
        /// The table name held here is what the base constructor receives.
        /// </summary>
        public struct Definition
        {
            public static readonly string TableName = "UnitMeasureBySupplier";
        }

        /// <summary>
        /// Column names used to build the fields and the query filters. Id is a literal, and every
        /// other name equals its member name through nameof.
        /// </summary>
        public struct FieldsName
        {
            public static readonly string Id = "Id";
            public static readonly string CompanyId = nameof(CompanyId);
            public static readonly string CardCode = nameof(CardCode);
            public static readonly string CardName = nameof(CardName);
            public static readonly string VendorCatalog = nameof(VendorCatalog);
            public static readonly string ItemCode = nameof(ItemCode);
            public static readonly string ItemName = nameof(ItemName);
            public static readonly string UnitItem = nameof(UnitItem);
            public static readonly string UnitSupplier = nameof(UnitSupplier);
            public static readonly string Quantity = nameof(Quantity);
            public static readonly string UomEntry = nameof(UomEntry);
            public static readonly string XMLTaxedQuantity = nameof(XMLTaxedQuantity);
            public static readonly string VendorCatalogQuantity = nameof(VendorCatalogQuantity);
        }

        /// <summary>
        /// Display labels for the columns. CompanyId reuses its own name, and CardName and ItemName
        /// share the same label.
        /// </summary>
        public struct FieldsDescription
        {
            public static readonly string Id = "Nº";
            public static readonly string CompanyId = nameof(CompanyId);
            public static readonly string CardCode = "Nº Fornecedor";
            public static readonly string CardName = "Descrição";
            public static readonly string VendorCatalog = "Catálogo Forn.";
            public static readonly string ItemCode = "Nº Item";
            public static readonly string ItemName = "Descrição";
            public static readonly string UnitItem = "Unidade do Item";
            public static readonly string UnitSupplier = "Unidade do Fornecedor";
            public static readonly string Quantity = "Quantidade";
            public static readonly string UomEntry = "Unidade do Grupo de UM";
            public static readonly string XMLTaxedQuantity = "Quantidade Tributada XML";
            public static readonly string VendorCatalogQuantity = "Quantidade Catálogo Fornecedor";
        }

        /// <summary>
        /// Only the key field is built with a size, a precision and two extra true arguments, while
        /// the others get just a DbType or a length.
        /// </summary>
        readonly TableAdapterField m_Id = new TableAdapterField(FieldsName.Id, FieldsDescription.Id, System.Data.DbType.Int32, 11, 0, true, true);
        readonly TableAdapterField m_CompanyId = new TableAdapterField(FieldsName.CompanyId, FieldsDescription.CompanyId, System.Data.DbType.Int32);
        /// <summary>
        /// String columns are declared with a length only, here 50 characters.
        /// </summary>
        readonly TableAdapterField m_CardCode = new TableAdapterField(FieldsName.CardCode, FieldsDescription.CardCode, 50);
        readonly TableAdapterField m_CardName = new TableAdapterField(FieldsName.CardName, FieldsDescription.CardName, 200);
        readonly TableAdapterField m_VendorCatalog = new TableAdapterField(FieldsName.VendorCatalog, FieldsDescription.VendorCatalog, 100);
        readonly TableAdapterField m_ItemCode = new TableAdapterField(FieldsName.ItemCode, FieldsDescription.ItemCode, 50);
        readonly TableAdapterField m_ItemName = new TableAdapterField(FieldsName.ItemName, FieldsDescription.ItemName, 200);
        readonly TableAdapterField m_UnitItem = new TableAdapterField(FieldsName.UnitItem, FieldsDescription.UnitItem, 20);
        readonly TableAdapterField m_UnitSupplier = new TableAdapterField(FieldsName.UnitSupplier, FieldsDescription.UnitSupplier, 20);
        readonly TableAdapterField m_Quantity = new TableAdapterField(FieldsName.Quantity, FieldsDescription.Quantity, System.Data.DbType.Decimal);
        readonly TableAdapterField m_UomEntry = new TableAdapterField(FieldsName.UomEntry, FieldsDescription.UomEntry, System.Data.DbType.Int32);
        /// <summary>
        /// These two Boolean columns are alternative sources for the quantity and unit, and the
        /// save checks treat them as satisfying the unit and quantity rules.
        /// </summary>
        readonly TableAdapterField m_XMLTaxedQuantity = new TableAdapterField(FieldsName.XMLTaxedQuantity, FieldsDescription.XMLTaxedQuantity, System.Data.DbType.Boolean);
        readonly TableAdapterField m_VendorCatalogQuantity = new TableAdapterField(FieldsName.VendorCatalogQuantity, FieldsDescription.VendorCatalogQuantity, System.Data.DbType.Boolean);

        /// <summary>
        /// Add and update share one handler, so both run the same checks and the same overwrite
        /// step.
        /// </summary>
        public UnitMeasureBySupplier() : base(Definition.TableName, false)
        {
            OnBeforeAdd += UnitMeasureBySupplier_OnBeforeSave;
            OnBeforeUpdate += UnitMeasureBySupplier_OnBeforeSave;
        }

        void UnitMeasureBySupplier_OnBeforeSave(object sender, TableAdapterEventArgs e)
        {
            // The checks run in order and the first failure throws, so the user sees one message
            // at a time.
            if (string.IsNullOrWhiteSpace(CardCode))
            {
                throw new Exception("Favor informar o campo Fornecedor.");
            }

            if (string.IsNullOrWhiteSpace(ItemCode))
            {
                throw new Exception("Favor informar o campo Item.");
            }

            // This passes if any one of four things holds: a catalog-quantity flag, an XML-taxed
            // flag, a UomEntry above zero, or a non-blank UnitSupplier. For example, with both
            // flags false, UomEntry 0 and UnitSupplier "CX", it passes, but the quantity check
            // below then still needs Quantity above zero.
            if (!VendorCatalogQuantity && !XMLTaxedQuantity && UomEntry <= 0 && string.IsNullOrWhiteSpace(UnitSupplier))
            {
                throw new Exception("Favor informar o campo Unidade.");
            }

            // This rejects only a null or empty catalog, because it uses IsNullOrEmpty rather than
            // the whitespace test applied to CardCode and ItemCode.
            if (VendorCatalogQuantity && string.IsNullOrEmpty(VendorCatalog))
            {
                throw new Exception("Informe o catálogo do fornecedor!");
            }

            // A negative or zero Quantity is accepted when a UomEntry or either flag is set. For
            // example, Quantity 0 with UomEntry 5 passes, while Quantity 0 with UomEntry 0 and
            // both flags false throws.
            if (Quantity <= 0m && UomEntry <= 0 && !XMLTaxedQuantity && !VendorCatalogQuantity)
            {
                throw new Exception("Informe um dos campos: Quantidade, Unidade do Grupo de Um, Quantidade Tributada XML ou Quantidade do catálogo do fornecedor.");
            }

            // This runs only after every check has passed, so an invalid record never causes an
            // existing row to be deleted.
            SobrescreverUnidadeDeMedidaPorFornecedor();
        }

        #region Propriedades

        /// <summary>
        /// Each getter converts the stored field value through the field's typed reader, and each
        /// setter stores the raw value.
        /// </summary>
        public int Id
        {
            get { return this.m_Id.GetInt32(); }
            set { this.m_Id.Value = value; }
        }
        public int CompanyId
        {
            get { return this.m_CompanyId.GetInt32(); }
            set { this.m_CompanyId.Value = value; }
        }
        public string CardCode
        {
            get { return this.m_CardCode.GetString(); }
            set { this.m_CardCode.Value = value; }
        }
        public string CardName
        {
            get { return this.m_CardName.GetString(); }
            set { this.m_CardName.Value = value; }
        }
        public string VendorCatalog
        {
            get { return this.m_VendorCatalog.GetString(); }
            set { this.m_VendorCatalog.Value = value; }
        }

        public string ItemCode
        {
            get { return this.m_ItemCode.GetString(); }
            set { this.m_ItemCode.Value = value; }
        }
        public string ItemName
        {
            get { return this.m_ItemName.GetString(); }
            set { this.m_ItemName.Value = value; }
        }
        public string UnitItem
        {
            get { return this.m_UnitItem.GetString(); }
            set { this.m_UnitItem.Value = value; }
        }
        public string UnitSupplier
        {
            get { return this.m_UnitSupplier.GetString(); }
            set { this.m_UnitSupplier.Value = value; }
        }
        public decimal Quantity
        {
            get { return this.m_Quantity.GetDecimal(); }
            set { this.m_Quantity.Value = value; }
        }
        public int UomEntry
        {
            get { return this.m_UomEntry.GetInt32(); }
            set { this.m_UomEntry.Value = value; }
        }
        public bool XMLTaxedQuantity
        {
            get { return this.m_XMLTaxedQuantity.GetBool(); }
            set { this.m_XMLTaxedQuantity.Value = value; }
        }
        public bool VendorCatalogQuantity
        {
            get { return this.m_VendorCatalogQuantity.GetBool(); }
            set { this.m_VendorCatalogQuantity.Value = value; }
        }

        #endregion

        /// <summary>
        /// Calling this() first attaches the save handlers before CopyBy copies the values from the
        /// source record.
        /// </summary>
        public UnitMeasureBySupplier(UnitMeasureBySupplier pUnitMeasureBySupplier) : this()
        {
            this.CopyBy(pUnitMeasureBySupplier);
        }

        /// <summary>
        /// Remove da base de dados o registro existente que duplica o registro atual.
        /// </summary>
        public void SobrescreverUnidadeDeMedidaPorFornecedor()
        {
            // Records that are not new leave existing rows untouched.
            if (this.StateRecord != eState.New)
                return;

            // The current record's own values are used as the five filters, and only the first
            // match is taken, so any further matches stay in the table.
            var item = ObterItensPorEmpresa(CardCode, ItemCode, CompanyId, VendorCatalog, UnitSupplier).FirstOrDefault();

            if (item is null)
                return;

            // The match was loaded by the query, so its removal targets that stored row and not
            // the record being saved.
            item.Remove();
        }

        public List<UnitMeasureBySupplier> ObterItensPorEmpresa(string cardCode, string itemCode, int companyID, string vendorCatalog, string unitSupplier)
        {
            // The query is built on a fresh instance from DBInvOne, and each Where entry below
            // adds one condition on a field of this table.
            TableQuery ItemBySupplier = new TableQuery(DBInvOne.CreateObject<UnitMeasureBySupplier>(), false);
            ItemBySupplier.Where.Add(new QueryParam(m_CardCode, cardCode));
            ItemBySupplier.Where.Add(new QueryParam(m_ItemCode, itemCode));
            ItemBySupplier.Where.Add(new QueryParam(m_CompanyId, companyID));
            ItemBySupplier.Where.Add(new QueryParam(m_VendorCatalog, vendorCatalog));
            ItemBySupplier.Where.Add(new QueryParam(m_UnitSupplier, unitSupplier));

            // The filled list may be empty, which the overwrite step handles by returning without
            // removing anything.
            return this.FillCollection<UnitMeasureBySupplier>(ItemBySupplier, null);
        }
    }
}
