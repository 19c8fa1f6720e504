/*
 * Maps one ArquivoFciItem row the same way ArquivoFci does: column names in FieldsName, one
 * TableAdapterField per column, and typed properties that read and write the field values.
 * ArquivoFciId is a plain Int32 column holding an ArquivoFci Id, and nothing in this class loads
 * or checks the related row.
 */
using System;
using System.Data;
using Nampula.DI;

namespace TaxOne.DI.FCI
{
    public class ArquivoFciItem : TableAdapter
    {
        public struct Definition
        {
            public static readonly String TableName = "ArquivoFciItem";
        }

        public struct FieldsName
        {
            public static readonly String Id = "Id";
            public static readonly String ArquivoFciId = "ArquivoFciId";
            public static readonly String CodigoMercadoria = "CodigoMercadoria";
            public static readonly String DescricaoItem = "DescricaoItem";
            public static readonly String CodigoFci = "CodigoFci";
            public static readonly String ConteudoImportacao = "ConteudoImportacao";
        }

        private TableAdapterField m_Id = new TableAdapterField(FieldsName.Id, "Código", DbType.Int32, 11, 0, true, true);
        private TableAdapterField m_ArquivoFciId = new TableAdapterField(FieldsName.ArquivoFciId, "Arquivo FCI", DbType.Int32);
        /// <summary>
        /// The text columns pass a number where the other columns pass a DbType: 50 here, 254 for
        /// DescricaoItem and 36 for CodigoFci.
        /// </summary>
        private TableAdapterField m_CodigoMercadoria = new TableAdapterField(FieldsName.CodigoMercadoria, "Código da Mercadoria", 50);
        private TableAdapterField m_DescricaoItem = new TableAdapterField(FieldsName.DescricaoItem, "Descrição do Item", 254);
        private TableAdapterField m_CodigoFci = new TableAdapterField(FieldsName.CodigoFci, "Código da FCI", 36);
        /// <summary>
        /// Decimal column given 19 and 6 after its DbType, while DocumentoImpressoraFiscal.Valor
        /// uses 19 and 2.
        /// </summary>
        private TableAdapterField m_ConteudoImportacao = new TableAdapterField(FieldsName.ConteudoImportacao, "Conteúdo de Importação", DbType.Decimal, 19, 6);

        public ArquivoFciItem() : base(Definition.TableName, false)
        {
        }

        public Int32 Id { get => m_Id.GetInt32(); set => m_Id.Value = value; }
        /// <summary>
        /// Setting ArquivoFciId does not touch any ArquivoFci instance; the link exists only as the
        /// stored number.
        /// </summary>
        public Int32 ArquivoFciId { get => m_ArquivoFciId.GetInt32(); set => m_ArquivoFciId.Value = value; }
        public String CodigoMercadoria { get => m_CodigoMercadoria.GetString(); set => m_CodigoMercadoria.Value = value; }
        public String DescricaoItem { get => m_DescricaoItem.GetString(); set => m_DescricaoItem.Value = value; }
        public String CodigoFci { get => m_CodigoFci.GetString(); set => m_CodigoFci.Value = value; }
        public Decimal ConteudoImportacao { get => m_ConteudoImportacao.GetDecimal(); set => m_ConteudoImportacao.Value = value; }
    }
}
