/*
 * Maps one row of the TransferenciaDocItem table to typed properties. Each property reads from or
 * writes to a private TableAdapterField that pairs a column name from FieldsName with a label from
 * FieldsDescription and a type or length. Construction creates an empty
 * TransferenciaDocFilialItens list and subscribes to OnAfterSelect. After each select, the handler
 * reloads that list with the TransferenciaDocFilialItem rows whose TransferenciaDocItemId equals
 * this item's Id. The copy constructor chains to the default one first, so the copy also has the
 * list and the handler before CopyBy runs.
 */
using Nampula.DI;
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;

namespace InvoiceOne.DI.Transferencia.Modelo
{
    public class TransferenciaDocItem : TableAdapter
    {
        /// <summary>
        /// TableName is the name passed to the base constructor for this table.
        /// </summary>
        public struct Definition
        {
            public static readonly String TableName = "TransferenciaDocItem";
        }

        /// <summary>
        /// These strings are the column names each TableAdapterField is built from. Renaming one
        /// changes the column the property maps to.
        /// </summary>
        public struct FieldsName
        {
            public static readonly String Id = "Id";
            public static readonly String ItemCode = "ItemCode";
            public static readonly String Dscription = "Dscription";
            public static readonly String CodeBars = "CodeBars";
            public static readonly String LineNum = "LineNum";
            public static readonly String Quantity = "Quantity";
            public static readonly String Price = "Price";
            public static readonly String LineTotal = "LineTotal";
            public static readonly String CostPrice = "CostPrice";
            public static readonly String SalePrice = "SalePrice";
            public static readonly String TransferenciaDocId = "TransferenciaDocId";
            public static readonly String WhsCode = "WhsCode";
            public static readonly String QtdTotal = "QtdTotal";
            public static readonly String UomCode = "UomCode";
            public static readonly String NumPerMsr = "NumPerMsr";
            public static readonly String UomEntry = "UomEntry";
        }

        /// <summary>
        /// These are the display labels paired with each column. QtdTotal is labelled "Itens
        /// Restante", and the last three entries reuse their column names as labels.
        /// </summary>
        public struct FieldsDescription
        {
            public static readonly String Id = "Id";
            public static readonly String ItemCode = "Item";
            public static readonly String Dscription = "Descrição";
            public static readonly String CodeBars = "Código de Barras";
            public static readonly String LineNum = "Linha";
            public static readonly String Quantity = "Quantidade";
            public static readonly String Price = "Preço";
            public static readonly String LineTotal = "Total";
            public static readonly String CostPrice = "Preço de Custo";
            public static readonly String SalePrice = "Preço de Venda";
            public static readonly String TransferenciaDocId = "ID Transferência";
            public static readonly String WhsCode = "Depósito";
            public static readonly String QtdTotal = "Itens Restante";
            public static readonly String UomCode = "UomCode";
            public static readonly String NumPerMsr = "NumPerMsr";
            public static readonly String UomEntry = "UomEntry";
        }

        /// <summary>
        /// Id is the only field here built with the extra arguments 11, 0, true, true. Its type is
        /// Int64, which matches the long returned by the Id property.
        /// </summary>
        private readonly TableAdapterField m_Id = new TableAdapterField(TransferenciaDocItem.FieldsName.Id, TransferenciaDocItem.FieldsDescription.Id, DbType.Int64, 11, 0, true, true);
        /// <summary>
        /// String fields take a length as their third argument: 60 for ItemCode and UomCode, 100
        /// for Dscription and CodeBars, 10 for WhsCode.
        /// </summary>
        private readonly TableAdapterField m_ItemCode = new TableAdapterField(TransferenciaDocItem.FieldsName.ItemCode, TransferenciaDocItem.FieldsDescription.ItemCode, 60);
        private readonly TableAdapterField m_Dscription = new TableAdapterField(TransferenciaDocItem.FieldsName.Dscription, TransferenciaDocItem.FieldsDescription.Dscription, 100);
        private readonly TableAdapterField m_CodeBars = new TableAdapterField(TransferenciaDocItem.FieldsName.CodeBars, TransferenciaDocItem.FieldsDescription.CodeBars, 100);
        private readonly TableAdapterField m_LineNum = new TableAdapterField(TransferenciaDocItem.FieldsName.LineNum, TransferenciaDocItem.FieldsDescription.LineNum, DbType.Int32);
        /// <summary>
        /// The monetary and quantity fields are Decimal, and each property converts them with
        /// GetDecimal.
        /// </summary>
        private readonly TableAdapterField m_Quantity = new TableAdapterField(TransferenciaDocItem.FieldsName.Quantity, TransferenciaDocItem.FieldsDescription.Quantity, DbType.Decimal);
        private readonly TableAdapterField m_Price = new TableAdapterField(TransferenciaDocItem.FieldsName.Price, TransferenciaDocItem.FieldsDescription.Price, DbType.Decimal);
        private readonly TableAdapterField m_LineTotal = new TableAdapterField(TransferenciaDocItem.FieldsName.LineTotal, TransferenciaDocItem.FieldsDescription.LineTotal, DbType.Decimal);
        private readonly TableAdapterField m_CostPrice = new TableAdapterField(TransferenciaDocItem.FieldsName.CostPrice, TransferenciaDocItem.FieldsDescription.CostPrice, DbType.Decimal);
        private readonly TableAdapterField m_SalePrice = new TableAdapterField(TransferenciaDocItem.FieldsName.SalePrice, TransferenciaDocItem.FieldsDescription.SalePrice, DbType.Decimal);
        /// <summary>
        /// This is Int64, like Id, so the property below exposes it as long.
        /// </summary>
        private readonly TableAdapterField m_TransferenciaDocId = new TableAdapterField(TransferenciaDocItem.FieldsName.TransferenciaDocId, TransferenciaDocItem.FieldsDescription.TransferenciaDocId, DbType.Int64);
        private readonly TableAdapterField m_WhsCode = new TableAdapterField(TransferenciaDocItem.FieldsName.WhsCode, TransferenciaDocItem.FieldsDescription.WhsCode, 10);
        private readonly TableAdapterField m_QtdTotal = new TableAdapterField(TransferenciaDocItem.FieldsName.QtdTotal, TransferenciaDocItem.FieldsDescription.QtdTotal, DbType.Decimal);
        private readonly TableAdapterField m_UomCode = new TableAdapterField(TransferenciaDocItem.FieldsName.UomCode, TransferenciaDocItem.FieldsDescription.UomCode, 60);
        private readonly TableAdapterField m_NumPerMsr = new TableAdapterField(TransferenciaDocItem.FieldsName.NumPerMsr, TransferenciaDocItem.FieldsDescription.NumPerMsr, DbType.Decimal);
        /// <summary>
        /// UomEntry is Int32 and UomCode is a string, so the two are kept as separate columns of
        /// different types.
        /// </summary>
        private readonly TableAdapterField m_UomEntry = new TableAdapterField(TransferenciaDocItem.FieldsName.UomEntry, TransferenciaDocItem.FieldsDescription.UomEntry, DbType.Int32);

        /// <summary>
        /// The list is created here so it is never null before the first select. Any caller that
        /// reads it before a select gets an empty list.
        /// </summary>
        public TransferenciaDocItem()
            : base(TransferenciaDocItem.Definition.TableName, false)
        {
            this.TransferenciaDocFilialItens = new List<TransferenciaDocFilialItem>();

            // The handler is attached once per instance. Every later select on this object reruns
            // the child lookup.
            this.OnAfterSelect += new TableAdapterEventHandler(TransferenciaDocItem_OnAfterSelect);
        }

        /// <summary>
        /// Runs after a select, when Id already holds the loaded value. That value is the key used
        /// to fetch the child rows.
        /// </summary>
        private void TransferenciaDocItem_OnAfterSelect(object sender, TableAdapterEventArgs e)
        {
            // The list is replaced, not merged, so any entries added to it before the select are
            // dropped. An item with no matching rows gets whatever GetAll returns for zero
            // matches.
            TransferenciaDocFilialItens = DBInvOne.GetAll<TransferenciaDocFilialItem>(
                                               new KeyValuePair<string, object>(TransferenciaDocFilialItem.FieldsName.TransferenciaDocItemId, this.Id)
                                            );
        }

        /// <summary>
        /// Calling this() first makes sure the list exists and the handler is subscribed before
        /// CopyBy fills the fields from transDoctem.
        /// </summary>
        public TransferenciaDocItem(TransferenciaDocItem transDoctem)
            : this()
        {
            this.CopyBy<TransferenciaDocItem>(transDoctem);
        }

        /// <summary>
        /// This list has no TableAdapterField behind it, so it is filled by the OnAfterSelect
        /// handler and not read from a column of this table.
        /// </summary>
        public List<TransferenciaDocFilialItem> TransferenciaDocFilialItens { get; set; }

        /// <summary>
        /// Every property below works the same way: get converts the field value with the typed
        /// getter, and set stores the raw value in the field.
        /// </summary>
        public Int64 Id
        {
            get
            {
                return this.m_Id.GetInt64();
            }
            set
            {
                this.m_Id.Value = value;
            }
        }

        public String ItemCode
        {
            get
            {
                return this.m_ItemCode.GetString();
            }
            set
            {
                this.m_ItemCode.Value = value;
            }
        }

        public String Dscription
        {
            get
            {
                return this.m_Dscription.GetString();
            }
            set
            {
                this.m_Dscription.Value = value;
            }
        }

        public String CodeBars
        {
            get
            {
                return this.m_CodeBars.GetString();
            }
            set
            {
                this.m_CodeBars.Value = value;
            }
        }

        public int LineNum
        {
            get
            {
                return this.m_LineNum.GetInt32();
            }
            set
            {
                this.m_LineNum.Value = value;
            }
        }

        public decimal Quantity
        {
            get
            {
                return this.m_Quantity.GetDecimal();
            }
            set
            {
                this.m_Quantity.Value = value;
            }
        }

        public decimal Price
        {
            get
            {
                return this.m_Price.GetDecimal();
            }
            set
            {
                this.m_Price.Value = value;
            }
        }

        public decimal LineTotal
        {
            get
            {
                return this.m_LineTotal.GetDecimal();
            }
            set
            {
                this.m_LineTotal.Value = value;
            }
        }

        public decimal CostPrice
        {
            get
            {
                return this.m_CostPrice.GetDecimal();
            }
            set
            {
                this.m_CostPrice.Value = value;
            }
        }

        public decimal SalePrice
        {
            get
            {
                return this.m_SalePrice.GetDecimal();
            }
            set
            {
                this.m_SalePrice.Value = value;
            }
        }

        public long TransferenciaDocId
        {
            get
            {
                return this.m_TransferenciaDocId.GetInt64();
            }
            set
            {
                this.m_TransferenciaDocId.Value = value;
            }
        }

        public String WhsCode
        {
            get
            {
                return this.m_WhsCode.GetString();
            }
            set
            {
                this.m_WhsCode.Value = value;
            }
        }

        /// <summary>
        /// Stored as Decimal, so remaining quantities can be fractional.
        /// </summary>
        public decimal QtdTotal
        {
            get
            {
                return this.m_QtdTotal.GetDecimal();
            }
            set
            {
                this.m_QtdTotal.Value = value;
            }
        }

        public String UomCode
        {
            get
            {
                return this.m_UomCode.GetString();
            }
            set
            {
                this.m_UomCode.Value = value;
            }
        }

        public decimal NumPerMsr
        {
            get
            {
                return this.m_NumPerMsr.GetDecimal();
            }
            set
            {
                this.m_NumPerMsr.Value = value;
            }
        }

        public int UomEntry
        {
            get
            {
                return this.m_UomEntry.GetInt32();
            }
            set
            {
                this.m_UomEntry.Value = value;
            }
        }

        /// <summary>
        /// Unlike the column properties above, GroupBy has no TableAdapterField behind it and is
        /// not set anywhere in this class.
        /// </summary>
        public String GroupBy {get; set;}
    }
}
