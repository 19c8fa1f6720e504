/*
 * Describes one row of the ReceiptSettingModelCstXml table, which holds the same Id, EntityId,
 * ModelXml and DescModelXml columns as ReceiptSettingModel, with the same lengths and captions,
 * but none of the entry or Nfm columns. Properties wrap their TableAdapterField values, and the
 * copy constructor sets the table name before copying from another instance.
 */
using Nampula.DI;
using System;
using System.Data;

namespace InvoiceOne.DI.Importers
{
    public class ReceiptSettingModelCstXml : TableAdapter
    {
        public struct Definition
        {
            public static readonly string TableName = "ReceiptSettingModelCstXml";
        }

        /// <summary>
        /// Id uses the same integer layout and flags as the ID fields of the other tables.
        /// </summary>
        readonly TableAdapterField m_Id = new TableAdapterField(FieldsName.Id, FieldsDescription.Id, DbType.Int32, 11, 0, true, true);
        readonly TableAdapterField m_EntityId = new TableAdapterField(FieldsName.EntityId, FieldsDescription.EntityId, DbType.Int32);
        readonly TableAdapterField m_ModelXml = new TableAdapterField(FieldsName.ModelXml, FieldsDescription.ModelXml, 10);
        readonly TableAdapterField m_DescModelXml = new TableAdapterField(FieldsName.DescModelXml, FieldsDescription.DescModelXml, 100);       

        public ReceiptSettingModelCstXml() : base(Definition.TableName)
        {
        }

        /// <summary>
        /// The parameter is named as in ReceiptSettingModel but takes a ReceiptSettingModelCstXml;
        /// this() runs before CopyBy copies its values.
        /// </summary>
        public ReceiptSettingModelCstXml(ReceiptSettingModelCstXml pReceiptSettingModel)
            : this()
        {
            CopyBy(pReceiptSettingModel);
        }

        public Int32 Id
        {
            get
            {
                return m_Id.GetInt32();
            }
            set
            {
                m_Id.Value = value;
            }
        }

        public Int32 EntityId
        {
            get
            {
                return m_EntityId.GetInt32();
            }
            set
            {
                m_EntityId.Value = value;
            }
        }

        public String ModelXml
        {
            get
            {
                return m_ModelXml.GetString();
            }
            set
            {
                m_ModelXml.Value = value;
            }
        }

        public String DescModelXml
        {
            get
            {
                return m_DescModelXml.GetString();
            }
            set
            {
                m_DescModelXml.Value = value;
            }
        }        

        public struct FieldsName
        {
            public static readonly string Id = "Id";
            public static readonly string EntityId = "EntityId";
            public static readonly string ModelXml = "ModelXml";
            public static readonly string DescModelXml = "DescModelXml";
        }

        /// <summary>
        /// Captions match ReceiptSettingModel's for the same four columns.
        /// </summary>
        public struct FieldsDescription
        {
            public static readonly string Id = "Nº";
            public static readonly string EntityId = "Entidade";
            public static readonly string ModelXml = "Modelo do Xml";
            public static readonly string DescModelXml = "Descrição";
        }
    }
}
