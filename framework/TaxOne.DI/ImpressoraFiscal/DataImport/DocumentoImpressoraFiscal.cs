/*
 * Maps one imported fiscal document row, with a TableAdapterField per column and a typed property
 * that reads and writes each one. ServicoDeImportacaoSat fills these rows: it sets Modelo to "65",
 * "59" or "2D" and checks for an existing row by Entidade, Modelo, Serie and Numero before adding.
 * It later finds the rows to cancel by Chave and CompanyDb.
 */
using System;
using System.Data;
using Nampula.DI;

namespace TaxOne.DI.ImpressoraFiscal.DataImport
{
    // Um documento de impressora fiscal lido pela importação de ECF: NFC-e (65), CF-e SAT (59) ou cupom ECF de um arquivo CAT 52 (2D).
    public class DocumentoImpressoraFiscal : TableAdapter
    {
        public struct Definition
        {
            public static readonly String TableName = "DocumentoImpressoraFiscal";
        }

        public struct FieldsName
        {
            public static readonly String Id = "Id";
            public static readonly String EcfId = "EcfId";
            public static readonly String Entidade = "Entidade";
            public static readonly String CompanyDb = "CompanyDb";
            public static readonly String Modelo = "Modelo";
            public static readonly String Serie = "Serie";
            public static readonly String Numero = "Numero";
            public static readonly String Chave = "Chave";
            public static readonly String DataEmissao = "DataEmissao";
            public static readonly String CnpjEmitente = "CnpjEmitente";
            public static readonly String Valor = "Valor";
            public static readonly String Cancelado = "Cancelado";
            public static readonly String Arquivo = "Arquivo";
        }

        private TableAdapterField m_Id = new TableAdapterField(FieldsName.Id, "Código", DbType.Int32, 11, 0, true, true);
        /// <summary>
        /// EcfId and Entidade are copied from the ECF whose folder the file came from.
        /// </summary>
        private TableAdapterField m_EcfId = new TableAdapterField(FieldsName.EcfId, "ECF", DbType.Int32);
        private TableAdapterField m_Entidade = new TableAdapterField(FieldsName.Entidade, "Entidade", DbType.Int32);
        /// <summary>
        /// Only the NFC-e and CF-e SAT path sets CompanyDb; rows from CAT 52 files leave it unset.
        /// </summary>
        private TableAdapterField m_CompanyDb = new TableAdapterField(FieldsName.CompanyDb, "Banco de Dados da Empresa", 100);
        /// <summary>
        /// Two characters fit each code the importer writes: "65", "59" or "2D".
        /// </summary>
        private TableAdapterField m_Modelo = new TableAdapterField(FieldsName.Modelo, "Modelo", 2);
        /// <summary>
        /// Holds the NFC-e serie, the CF-e nserieSAT, or the trimmed 20 characters starting at
        /// position 3 of a CAT 52 E14 line.
        /// </summary>
        private TableAdapterField m_Serie = new TableAdapterField(FieldsName.Serie, "Série / Nº de Fabricação", 20);
        private TableAdapterField m_Numero = new TableAdapterField(FieldsName.Numero, "Número / COO", DbType.Int32);
        /// <summary>
        /// Holds 44 characters: the XML Id attribute without its first three characters; CAT 52
        /// rows have no key.
        /// </summary>
        private TableAdapterField m_Chave = new TableAdapterField(FieldsName.Chave, "Chave de Acesso", 44);
        private TableAdapterField m_DataEmissao = new TableAdapterField(FieldsName.DataEmissao, "Data de Emissão", DbType.DateTime);
        private TableAdapterField m_CnpjEmitente = new TableAdapterField(FieldsName.CnpjEmitente, "CNPJ do Emitente", 14);
        /// <summary>
        /// Given 19 and 2 after its DbType; for CAT 52 the importer divides the integer it reads by
        /// 100, so "00000000012345" becomes 123.45.
        /// </summary>
        private TableAdapterField m_Valor = new TableAdapterField(FieldsName.Valor, "Valor Total", DbType.Decimal, 19, 2);
        /// <summary>
        /// Set from character 122 of a CAT 52 line, or set to true later when a matching
        /// cancellation file is applied.
        /// </summary>
        private TableAdapterField m_Cancelado = new TableAdapterField(FieldsName.Cancelado, "Cancelado", DbType.Boolean);
        /// <summary>
        /// Only the file name, without its folder, is stored.
        /// </summary>
        private TableAdapterField m_Arquivo = new TableAdapterField(FieldsName.Arquivo, "Arquivo", 254);

        public DocumentoImpressoraFiscal() : base(Definition.TableName, false)
        {
        }

        public Int32 Id { get => m_Id.GetInt32(); set => m_Id.Value = value; }
        public Int32 EcfId { get => m_EcfId.GetInt32(); set => m_EcfId.Value = value; }
        public Int32 Entidade { get => m_Entidade.GetInt32(); set => m_Entidade.Value = value; }
        public String CompanyDb { get => m_CompanyDb.GetString(); set => m_CompanyDb.Value = value; }
        public String Modelo { get => m_Modelo.GetString(); set => m_Modelo.Value = value; }
        public String Serie { get => m_Serie.GetString(); set => m_Serie.Value = value; }
        public Int32 Numero { get => m_Numero.GetInt32(); set => m_Numero.Value = value; }
        public String Chave { get => m_Chave.GetString(); set => m_Chave.Value = value; }
        public DateTime DataEmissao { get => m_DataEmissao.GetDateTime(); set => m_DataEmissao.Value = value; }
        public String CnpjEmitente { get => m_CnpjEmitente.GetString(); set => m_CnpjEmitente.Value = value; }
        public Decimal Valor { get => m_Valor.GetDecimal(); set => m_Valor.Value = value; }
        public Boolean Cancelado { get => m_Cancelado.GetBoolean(); set => m_Cancelado.Value = value; }
        public String Arquivo { get => m_Arquivo.GetString(); set => m_Arquivo.Value = value; }
    }
}
