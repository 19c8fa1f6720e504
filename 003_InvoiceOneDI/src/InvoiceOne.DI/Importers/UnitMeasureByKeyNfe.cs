using Nampula.DI;
using System;
using System.Data;

namespace InvoiceOne.DI.Importers
{
    /// <summary>
    /// Class representing the UnitMeasureByKeyNfe table
    /// </summary>
    public class UnitMeasureByKeyNfe : TableAdapter
    {
        /// <summary>
        /// Field definition for UnitMeasureByKeyNfe table
        /// </summary>
        public struct Definition
        {
            public static readonly string TableName = "UnitMeasureByKeyNfe";
        }

        /// <summary>
        /// Database fields names for UnitMeasureByKeyNfe table
        /// </summary>
        public struct FieldsName
        {
            public static readonly string Id = "Id";
            public static readonly string ChaveNfe = "ChaveNfe";
            public static readonly string XProd = "XProd";
            public static readonly string Quantity = "Quantity";
            public static readonly string UnidadeMedida = "UnidadeMedida";
            public static readonly string FatorMultiplo = "FatorMultiplo";
        }

        /// <summary>
        /// Database fields descriptions for UnitMeasureByKeyNfe table
        /// </summary>
        public struct FieldsDescription
        {
            public static readonly string Id = "Nº";
            public static readonly string ChaveNfe = "Chave de Acesso";
            public static readonly string XProd = "Código do Produto";
            public static readonly string Quantity = "Quantidade";
            public static readonly string UnidadeMedida = "Unidade de Medida";
            public static readonly string FatorMultiplo = "Fator Múltiplo";
        }

        #region Fields definition

        private readonly TableAdapterField m_Id = new TableAdapterField(FieldsName.Id, FieldsDescription.Id, DbType.Int32, 11, 0, true, true);
        private readonly TableAdapterField m_ChaveNfe = new TableAdapterField(FieldsName.ChaveNfe, FieldsDescription.ChaveNfe, 100);
        private readonly TableAdapterField m_xProd = new TableAdapterField(FieldsName.XProd, FieldsDescription.XProd, 100);
        private readonly TableAdapterField m_UnidadeMedida = new TableAdapterField(FieldsName.UnidadeMedida, FieldsDescription.UnidadeMedida, 100);
        private readonly TableAdapterField m_Quantity = new TableAdapterField(FieldsName.Quantity, FieldsDescription.Quantity, DbType.Decimal);
        private readonly TableAdapterField m_FatorMultiplo = new TableAdapterField(FieldsName.FatorMultiplo, FieldsDescription.FatorMultiplo, DbType.Decimal);
        #endregion Fields definition

        #region Construction/Destruction

        /// <summary>
        /// Initializes a new instance of the <see cref="UnitMeasureByKeyNfe"/> class.
        /// </summary>
        public UnitMeasureByKeyNfe()
            : base(Definition.TableName, false) { }

        /// <summary>
        /// Initializes a new instance of the <see cref="UnitMeasureByKeyNfe"/> class.
        /// </summary>
        /// <param name="pUnitMeasureByKeyNfe">The by.</param>
        public UnitMeasureByKeyNfe(UnitMeasureByKeyNfe pUnitMeasureByKeyNfe)
            : this()
        {
            CopyBy(pUnitMeasureByKeyNfe);
        }

        #endregion Construction/Destruction

        #region Properties

        /// <summary>
        /// Value of database table field Id
        /// </summary>
        public int Id
        {
            get { return m_Id.GetInt32(); }
            set { m_Id.Value = value; }
        }

        /// <summary>
        /// Value of database table field ChaveNfe
        /// </summary>
        public string ChaveNfe
        {
            get { return m_ChaveNfe.GetString(); }
            set { m_ChaveNfe.Value = value; }
        }

        /// <summary>
        /// Value of database table field XProd
        /// </summary>
        public string XProd
        {
            get { return m_xProd.GetString(); }
            set { m_xProd.Value = value; }
        }

        /// <summary>
        /// Value of database table field UnidadeMedida
        /// </summary>
        public string UnidadeMedida
        {
            get { return m_UnidadeMedida.GetString(); }
            set { m_UnidadeMedida.Value = value; }
        }

        /// <summary>
        /// Value of database table field Quantity
        /// </summary>
        public decimal Quantity
        {
            get { return m_Quantity.GetDecimal(); }
            set { m_Quantity.Value = value; }
        }

        /// <summary>
        /// Value of database table field FatorMultiplo
        /// </summary>
        public decimal FatorMultiplo
        {
            get { return m_FatorMultiplo.GetDecimal(); }
            set { m_FatorMultiplo.Value = value; }
        }

        #endregion Properties
    }
}
