/*
 * Maps one SettingPattern row, which ties a CompanyId and a line field name to a TextPattern of up
 * to 4000 characters. Each property reads its TableAdapterField through GetInt32 or GetString and
 * writes by assigning Value, and FieldsName supplies the column names for queries.
 */
using Nampula.DI;
using System;
using System.Data;

namespace InvoiceOne.DI.Settings
{
    /// <summary>
    /// Tabela SettingPattern: por empresa, o texto-padrão (com campos do documento, SettingService.GetPatternText)
    /// que substitui um campo da linha do documento na NF-e (FieldName: ItemCode, Dscription, ...).
    /// </summary>
    public class SettingPattern : TableAdapter
    {
        /// <summary>
        /// Passes false as the second base argument, as SettingCompanySeqCode does.
        /// </summary>
        public SettingPattern() : base(Definition.TableName, false)
        {
        }

        public struct Definition
        {
            public static readonly string TableName = "SettingPattern";
        }

        public struct FieldsName
        {
            public static readonly string Id = "Id";
            public static readonly string CompanyId = "CompanyId";
            public static readonly string FieldName = "FieldName";
            public static readonly string TextPattern = "TextPattern";
        }

        /// <summary>
        /// FieldsDescription holds the label paired with each column in the field definitions, and
        /// unlike the one in NotaFiscalSequence it is public.
        /// </summary>
        public struct FieldsDescription
        {
            public static readonly string Id = "Código";
            public static readonly string CompanyId = "Empresa";
            public static readonly string FieldName = "Campo da Linha";
            public static readonly string TextPattern = "Texto Padrão";
        }

        private TableAdapterField m_Id = new TableAdapterField(FieldsName.Id, FieldsDescription.Id, DbType.Int32, 11, 0, true, true);
        private TableAdapterField m_CompanyId = new TableAdapterField(FieldsName.CompanyId, FieldsDescription.CompanyId, DbType.Int32);
        /// <summary>
        /// FieldName is limited to 50 characters and TextPattern to 4000, so a longer name or
        /// pattern does not fit the column as defined here.
        /// </summary>
        private TableAdapterField m_FieldName = new TableAdapterField(FieldsName.FieldName, FieldsDescription.FieldName, 50);
        private TableAdapterField m_TextPattern = new TableAdapterField(FieldsName.TextPattern, FieldsDescription.TextPattern, 4000);

        public Int32 Id { get => m_Id.GetInt32(); set => m_Id.Value = value; }
        public Int32 CompanyId { get => m_CompanyId.GetInt32(); set => m_CompanyId.Value = value; }
        public String FieldName { get => m_FieldName.GetString(); set => m_FieldName.Value = value; }
        public String TextPattern { get => m_TextPattern.GetString(); set => m_TextPattern.Value = value; }
    }
}
