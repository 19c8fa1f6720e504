/*
 * Maps the ParametrosDaExportacaoIndireta table: an Id key and one Boolean,
 * ConsiderarUnidadeDeMedida, using the same field-and-property pattern as the other adapters here.
 * The static ObterParametros is the entry point that hands back a single instance of it.
 */
using System;
using System.Data;
using Nampula.DI;
using System.Linq;

namespace TaxOne.DI.DeclaracaoExportacoes
{
    public class ParametrosDaExportacaoIndireta : TableAdapter
    {
        public struct Definition
        {
            public static readonly String TableName = "ParametrosDaExportacaoIndireta";
        }

        public struct FieldsName
        {
            public static readonly String Id = "Id";
            public static readonly String ConsiderarUnidadeDeMedida = "ConsiderarUnidadeDeMedida";
        }

        private TableAdapterField m_Id = new TableAdapterField(FieldsName.Id, "Código", DbType.Int32, 11, 0, true, true);
        private TableAdapterField m_ConsiderarUnidadeDeMedida = new TableAdapterField(FieldsName.ConsiderarUnidadeDeMedida, "Considerar Unidade de Medida", DbType.Boolean);

        public ParametrosDaExportacaoIndireta() : base(Definition.TableName, false)
        {
        }

        // a única linha de parâmetros; uma nova quando nenhuma foi gravada ainda
        public static ParametrosDaExportacaoIndireta ObterParametros()
        {
            // Reads all rows and then keeps the first. With more than one row, which one wins
            // depends on the order GetAll returns. The ?? falls back to CreateObject only when
            // that list is empty.
            return DBTaxOne.GetAll<ParametrosDaExportacaoIndireta>().FirstOrDefault() ?? DBTaxOne.CreateObject<ParametrosDaExportacaoIndireta>();
        }

        public Int32 Id { get => m_Id.GetInt32(); set => m_Id.Value = value; }
        public Boolean ConsiderarUnidadeDeMedida { get => m_ConsiderarUnidadeDeMedida.GetBoolean(); set => m_ConsiderarUnidadeDeMedida.Value = value; }
    }
}
