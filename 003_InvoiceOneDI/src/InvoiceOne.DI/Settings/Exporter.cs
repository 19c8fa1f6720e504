/*
 * Stores export clearance data for one document: the place and state of clearance and a customs
 * office, recorded against a company, a document object type and a document entry. ObjType is kept
 * as an int, and ObjTypeEnum converts it to and from eDocumentObjectType, so both properties read
 * and write the same column. No validation handlers are attached, so missing or empty values are
 * not rejected here.
 */
using Nampula.DI;
using Nampula.DI.B1.Documents;
using System;
using System.Text;
using TaxOne.Tipos;

namespace InvoiceOne.DI.Settings
{
    public class Exporter : TableAdapter
    {
        public struct Definition
        {
            public readonly static string TableName = "Exporter";
        }

        public struct FieldsName
        {
            public readonly static string CompanyId = "CompanyId";
            public readonly static string ObjType = "ObjType";
            public readonly static string DocEntry = "DocEntry";
            public readonly static string Place = "Place";
            public readonly static string PlaceState = "PlaceState";
            public readonly static string CustOffice = "CustOffice";
        }
        public struct FieldsDescription
        {
            public readonly static string CompanyId = "Empresa";
            public readonly static string ObjType = "Tipo de Objeto";
            public readonly static string DocEntry = "N° do Documento";
            public readonly static string Place = "Local do Desembaraço";
            public readonly static string PlaceState = "Estado do Desembaraço";
            public readonly static string CustOffice = "CustOffice";
        }

        #region Fields
        /// <summary>
        /// CompanyId, ObjType and DocEntry are declared with identical extra arguments, unlike the
        /// three text fields below, which pass only a number after the description.
        /// </summary>
        private TableAdapterField m_CompanyId = new TableAdapterField(FieldsName.CompanyId, FieldsDescription.CompanyId, System.Data.DbType.Int32, 11, null, true, false);
        private TableAdapterField m_ObjType = new TableAdapterField(FieldsName.ObjType, FieldsDescription.ObjType, System.Data.DbType.Int32, 11, null, true, false);
        private TableAdapterField m_DocEntry = new TableAdapterField(FieldsName.DocEntry, FieldsDescription.DocEntry, System.Data.DbType.Int32, 11, null, true, false);
        private TableAdapterField m_Place = new TableAdapterField(FieldsName.Place, FieldsDescription.Place, 60);
        private TableAdapterField m_PlaceState = new TableAdapterField(FieldsName.PlaceState, FieldsDescription.PlaceState, 2);
        private TableAdapterField m_CustOffice = new TableAdapterField(FieldsName.CustOffice, FieldsDescription.CustOffice, 60);
        #endregion

        #region Constutors

        /// <summary>
        /// Passes false to the base like BeneficioFiscalGrupo and DocObjType, and registers no
        /// handlers.
        /// </summary>
        public Exporter() : base(Definition.TableName, false) { }
        /// <summary>
        /// Chains to this() so the base table setup runs before CopyBy copies the source values.
        /// </summary>
        public Exporter(Exporter pInvoiceImport) : this()
        {
            CopyBy(pInvoiceImport);
        }
        #endregion

        #region Propertys

        public int CompanyId
        {
            get
            {
                return m_CompanyId.GetInt32();
            }
            set
            {
                m_CompanyId.Value = value;

            }
        }

        public int ObjType
        {
            get
            {
                return m_ObjType.GetInt32();
            }
            set
            {
                m_ObjType.Value = value;

            }
        }

        public eDocumentObjectType ObjTypeEnum
        {
            get
            {
                return ObjType.ToDocumentObjectTypeEnum();
            }
            set
            {
                ObjType = value.To<int>();
            }
        }

        public int DocEntry
        {
            get
            {
                return m_DocEntry.GetInt32();
            }
            set
            {
                m_DocEntry.Value = value;

            }
        }

        public string Place
        {
            get
            {
                return m_Place.GetString();
            }
            set
            {
                m_Place.Value = value;

            }
        }

        /// <summary>
        /// Backed by a field declared with 2 after the description, against 60 for Place and
        /// CustOffice.
        /// </summary>
        public string PlaceState
        {
            get
            {
                return m_PlaceState.GetString();
            }
            set
            {
                m_PlaceState.Value = value;

            }
        }

        public string CustOffice
        {
            get
            {
                return m_CustOffice.GetString();
            }
            set
            {
                m_CustOffice.Value = value;

            }
        }


        #endregion
    }
}
