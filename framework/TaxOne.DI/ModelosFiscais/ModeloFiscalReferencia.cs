/*
 * Maps a fiscal document model code, kept as text, to an integer reference in the
 * ModeloFiscalReferencia table, and supplies a default row for that table through the TableAdapter
 * base.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Nampula.DI;

namespace TaxOne.DI.ModelosFiscais
{
    public class ModeloFiscalReferencia : TableAdapter
    {
        public struct Definition
        {
            public static readonly String TableName = "ModeloFiscalReferencia";
        }

        public struct FieldsName
        {
            public static readonly String Id = "Id";
            public static readonly String ModeloFiscal = "ModeloFiscal";
            public static readonly String Referencia = "Referencia";
        }

        /// <summary>
        /// Id is the only field built with the extra size and flag arguments; ModeloFiscal holds up
        /// to 10 characters.
        /// </summary>
        private TableAdapterField m_Id = new TableAdapterField(FieldsName.Id, "Código", DbType.Int32, 11, 0, true, true);
        private TableAdapterField m_ModeloFiscal = new TableAdapterField(FieldsName.ModeloFiscal, "Modelo Fiscal", 10);
        private TableAdapterField m_Referencia = new TableAdapterField(FieldsName.Referencia, "Modelo no SAP", DbType.Int32);

        public ModeloFiscalReferencia() : base(Definition.TableName, false)
        {
            // o modelo fiscal do SAP (ONFM) a que a NF-e corresponde: 39, modelo 55
            InicialValue = true;
            InicialFieldName = FieldsName.Referencia;
            // The initial list is assigned inside the handler, so a fresh one-row list is built
            // each time OnBeforeLoadValues fires.
            OnBeforeLoadValues += (s, e) => InicialValues = new List<TableAdapter> { new ModeloFiscalReferencia { ModeloFiscal = "55", Referencia = 39 } };
        }

        public Int32 Id { get => m_Id.GetInt32(); set => m_Id.Value = value; }
        public String ModeloFiscal { get => m_ModeloFiscal.GetString(); set => m_ModeloFiscal.Value = value; }
        /// <summary>
        /// Referencia is read back through GetInt32, matching the Int32 that the default row sets.
        /// </summary>
        public Int32 Referencia { get => m_Referencia.GetInt32(); set => m_Referencia.Value = value; }
    }
}
