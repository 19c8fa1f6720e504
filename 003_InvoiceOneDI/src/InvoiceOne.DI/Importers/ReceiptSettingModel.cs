/*
 * Describes one row of the ReceiptSettingModel table, linking an entity to an XML model code with
 * its description and to an internal entry, name, description and code. Each property is a thin
 * wrapper that reads through GetInt32 or GetString and writes the raw value into its
 * TableAdapterField. FieldsName gives each column's name and FieldsDescription its caption. The
 * copy constructor sets the table name first and then copies every value from another instance
 * through CopyBy.
 */
using Nampula.DI;
using System;
using System.Data;

namespace InvoiceOne.DI.Importers
{
    public class ReceiptSettingModel : TableAdapter
    {
        public struct Definition
        {
            public static readonly string TableName = "ReceiptSettingModel";
        }

        /// <summary>
        /// Id is the integer row number, declared with the same length and flags as the ID field of
        /// OcorrenciaDocumento.
        /// </summary>
        readonly TableAdapterField m_Id = new TableAdapterField(FieldsName.Id, FieldsDescription.Id, DbType.Int32, 11, 0, true, true);
        /// <summary>
        /// EntityId is an integer with no length given, unlike the text fields below it.
        /// </summary>
        readonly TableAdapterField m_EntityId = new TableAdapterField(FieldsName.EntityId, FieldsDescription.EntityId, DbType.Int32);
        /// <summary>
        /// ModelXml allows at most 10 characters.
        /// </summary>
        readonly TableAdapterField m_ModelXml = new TableAdapterField(FieldsName.ModelXml, FieldsDescription.ModelXml, 10);
        readonly TableAdapterField m_DescModelXml = new TableAdapterField(FieldsName.DescModelXml, FieldsDescription.DescModelXml, 100);
        /// <summary>
        /// AbsEntry is kept as text of up to 10 characters, so a numeric entry must be turned into
        /// a string before it is assigned.
        /// </summary>
        readonly TableAdapterField m_AbsEntry = new TableAdapterField(FieldsName.AbsEntry, FieldsDescription.AbsEntry, 10);
        /// <summary>
        /// The Nfm fields take 60, 100 and 20 characters for name, description and code.
        /// </summary>
        readonly TableAdapterField m_NfmName = new TableAdapterField(FieldsName.NfmName, FieldsDescription.NfmName, 60);
        readonly TableAdapterField m_NfmDescrip = new TableAdapterField(FieldsName.NfmDescrip, FieldsDescription.NfmDescrip, 100);
        readonly TableAdapterField m_NfmCode = new TableAdapterField(FieldsName.NfmCode, FieldsDescription.NfmCode, 20);

        public ReceiptSettingModel() : base(Definition.TableName)
        {
        }

        /// <summary>
        /// Chaining to this() sets the table name before CopyBy fills the fields from the source.
        /// </summary>
        public ReceiptSettingModel(ReceiptSettingModel pReceiptSettingModel)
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

        public String AbsEntry
        {
            get
            {
                return m_AbsEntry.GetString();
            }
            set
            {
                m_AbsEntry.Value = value;
            }
        }

        public String NfmName
        {
            get
            {
                return m_NfmName.GetString();
            }
            set
            {
                m_NfmName.Value = value;
            }
        }

        public String NfmDescrip
        {
            get
            {
                return m_NfmDescrip.GetString();
            }
            set
            {
                m_NfmDescrip.Value = value;
            }
        }
        
        public String NfmCode
        {
            get
            {
                return m_NfmCode.GetString();
            }
            set
            {
                m_NfmCode.Value = value;
            }
        }

        /// <summary>
        /// Column names match the property names one for one.
        /// </summary>
        public struct FieldsName
        {
            public static readonly string Id = "Id";
            public static readonly string EntityId = "EntityId";
            public static readonly string ModelXml = "ModelXml";
            public static readonly string DescModelXml = "DescModelXml";
            public static readonly string AbsEntry = "AbsEntry";
            public static readonly string NfmName = "NfmName";
            public static readonly string NfmDescrip = "NfmDescrip";
            public static readonly string NfmCode = "NfmCode";
        }

        /// <summary>
        /// DescModelXml and NfmDescrip share the caption "Descrição", so only the column name tells
        /// them apart.
        /// </summary>
        public struct FieldsDescription
        {
            public static readonly string Id = "Nº";
            public static readonly string EntityId = "Entidade";
            public static readonly string ModelXml = "Modelo do Xml";
            public static readonly string DescModelXml = "Descrição";
            public static readonly string AbsEntry = "N° Interno";
            public static readonly string NfmName = "Nome";
            public static readonly string NfmDescrip = "Descrição";
            public static readonly string NfmCode = "Código";
        }
    }
}
