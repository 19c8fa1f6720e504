/*
 * Maps one DeclaracaoExportacaoItens row: a document line tied to a DeclaracaoExportacao header
 * through DeclaracaoExportacaoId. The header's SalvarItens sets that column and DBName, then adds
 * the row when its Id is 0 or updates it otherwise. The row records its source document and line,
 * the item, LineTotal, qExport and the text columns chNFe, nDraw and nRE. It also lazily exposes
 * its ItensDeChaves rows, loaded by DeclaracaoExportacaoItensId.
 */
using System;
using System.Data;
using Nampula.DI;
using System.Collections.Generic;

namespace TaxOne.DI.DeclaracaoExportacoes
{
    public class DeclaracaoExportacaoItens : TableAdapter
    {
        public struct Definition
        {
            public static readonly String TableName = "DeclaracaoExportacaoItens";
        }

        public struct FieldsName
        {
            public static readonly String Id = "Id";
            public static readonly String DeclaracaoExportacaoId = "DeclaracaoExportacaoId";
            public static readonly String DocEntry = "DocEntry";
            public static readonly String DocNum = "DocNum";
            public static readonly String ObjType = "ObjType";
            public static readonly String Serial = "Serial";
            public static readonly String SeriesStr = "SeriesStr";
            public static readonly String SubStr = "SubStr";
            public static readonly String Model = "Model";
            public static readonly String SeqCode = "SeqCode";
            public static readonly String DocDate = "DocDate";
            public static readonly String LineNum = "LineNum";
            public static readonly String ItemCode = "ItemCode";
            public static readonly String ItemName = "ItemName";
            public static readonly String LineTotal = "LineTotal";
            public static readonly String qExport = "qExport";
            public static readonly String chNFe = "chNFe";
            public static readonly String EntradaDfe = "EntradaDfe";
            public static readonly String nDraw = "nDraw";
            public static readonly String nRE = "nRE";
        }

        private TableAdapterField m_Id = new TableAdapterField(FieldsName.Id, "Código", DbType.Int32, 11, 0, true, true);
        /// <summary>
        /// Written by DeclaracaoExportacao.SalvarItens from the header's Id, so a value set here
        /// before the header is saved is overwritten.
        /// </summary>
        private TableAdapterField m_DeclaracaoExportacaoId = new TableAdapterField(FieldsName.DeclaracaoExportacaoId, "Declaração de Exportação", DbType.Int32);
        /// <summary>
        /// DocEntry, DocNum, ObjType, Serial, SeriesStr, SubStr, Model, SeqCode and DocDate hold
        /// the identity of the source document; nothing in this class checks them against that
        /// document.
        /// </summary>
        private TableAdapterField m_DocEntry = new TableAdapterField(FieldsName.DocEntry, "Nº Interno", DbType.Int32);
        private TableAdapterField m_DocNum = new TableAdapterField(FieldsName.DocNum, "Nº do Documento", DbType.Int32);
        private TableAdapterField m_ObjType = new TableAdapterField(FieldsName.ObjType, "Tipo do Documento", DbType.Int32);
        private TableAdapterField m_Serial = new TableAdapterField(FieldsName.Serial, "Nº da Nota", DbType.Int32);
        private TableAdapterField m_SeriesStr = new TableAdapterField(FieldsName.SeriesStr, "Série", 10);
        private TableAdapterField m_SubStr = new TableAdapterField(FieldsName.SubStr, "Subsérie", 10);
        private TableAdapterField m_Model = new TableAdapterField(FieldsName.Model, "Modelo", DbType.Int32);
        private TableAdapterField m_SeqCode = new TableAdapterField(FieldsName.SeqCode, "Sequência", DbType.Int32);
        private TableAdapterField m_DocDate = new TableAdapterField(FieldsName.DocDate, "Data do Documento", DbType.DateTime);
        /// <summary>
        /// LineNum with ItemCode and ItemName identify the document line; ItemCode has length 50,
        /// as in ControleDeExportacaoIndireta, and ItemName has length 254.
        /// </summary>
        private TableAdapterField m_LineNum = new TableAdapterField(FieldsName.LineNum, "Linha", DbType.Int32);
        private TableAdapterField m_ItemCode = new TableAdapterField(FieldsName.ItemCode, "Item", 50);
        private TableAdapterField m_ItemName = new TableAdapterField(FieldsName.ItemName, "Descrição do Item", 254);
        /// <summary>
        /// LineTotal and qExport are both Decimal 19, 6; nothing here ties qExport to LineTotal or
        /// limits either one.
        /// </summary>
        private TableAdapterField m_LineTotal = new TableAdapterField(FieldsName.LineTotal, "Total da Linha", DbType.Decimal, 19, 6);
        private TableAdapterField m_qExport = new TableAdapterField(FieldsName.qExport, "Quantidade Exportada", DbType.Decimal, 19, 6);
        /// <summary>
        /// Declared with length 44, the length of an NF-e access key, matching ChaveNfe in
        /// ControleDeExportacaoIndireta.
        /// </summary>
        private TableAdapterField m_chNFe = new TableAdapterField(FieldsName.chNFe, "Chave da NF-e", 44);
        private TableAdapterField m_EntradaDfe = new TableAdapterField(FieldsName.EntradaDfe, "Entrada pela API", DbType.Boolean);
        /// <summary>
        /// nDraw and nRE are text columns of length 20 each.
        /// </summary>
        private TableAdapterField m_nDraw = new TableAdapterField(FieldsName.nDraw, "Ato Concessório de Drawback", 20);
        private TableAdapterField m_nRE = new TableAdapterField(FieldsName.nRE, "Registro de Exportação", 20);

        /// <summary>
        /// Passes the table name and false to the base, like the other tables here; unlike
        /// DeclaracaoExportacao, it subscribes no handler to OnAfterAdd or OnAfterUpdate, so saving
        /// this row does not write ItensDeChaves.
        /// </summary>
        public DeclaracaoExportacaoItens() : base(Definition.TableName, false)
        {
        }

        /// <summary>
        /// Null until ItensDeChaves is first read; the getter then fills and caches it.
        /// </summary>
        private List<DeclaracaoExportacaoItensChave> m_ItensDeChaves;

        // as outras chaves de NF-e (exportação indireta) da linha
        public List<DeclaracaoExportacaoItensChave> ItensDeChaves
        {
            get
            {
                // An unsaved line (Id 0) starts an empty list. Otherwise GetAll loads rows by
                // DeclaracaoExportacaoItensId from the database named by DBTaxOne.Instance. The
                // list is cached, so a later change of Id, or rows added to the table afterwards,
                // are not seen.
                if (m_ItensDeChaves == null)
                    m_ItensDeChaves = Id == 0 ? new List<DeclaracaoExportacaoItensChave>()
                        : DBTaxOne.GetAll<DeclaracaoExportacaoItensChave>(new KeyValuePair<string, object>(DeclaracaoExportacaoItensChave.FieldsName.DeclaracaoExportacaoItensId, Id));
                return m_ItensDeChaves;
            }
        }

        /// <summary>
        /// Id 0 is how both this class's ItensDeChaves getter and the header's SalvarItens
        /// recognise an unsaved row.
        /// </summary>
        public Int32 Id { get => m_Id.GetInt32(); set => m_Id.Value = value; }
        public Int32 DeclaracaoExportacaoId { get => m_DeclaracaoExportacaoId.GetInt32(); set => m_DeclaracaoExportacaoId.Value = value; }
        public Int32 DocEntry { get => m_DocEntry.GetInt32(); set => m_DocEntry.Value = value; }
        public Int32 DocNum { get => m_DocNum.GetInt32(); set => m_DocNum.Value = value; }
        public Int32 ObjType { get => m_ObjType.GetInt32(); set => m_ObjType.Value = value; }
        public Int32 Serial { get => m_Serial.GetInt32(); set => m_Serial.Value = value; }
        public String SeriesStr { get => m_SeriesStr.GetString(); set => m_SeriesStr.Value = value; }
        public String SubStr { get => m_SubStr.GetString(); set => m_SubStr.Value = value; }
        public Int32 Model { get => m_Model.GetInt32(); set => m_Model.Value = value; }
        public Int32 SeqCode { get => m_SeqCode.GetInt32(); set => m_SeqCode.Value = value; }
        public DateTime DocDate { get => m_DocDate.GetDateTime(); set => m_DocDate.Value = value; }
        public Int32 LineNum { get => m_LineNum.GetInt32(); set => m_LineNum.Value = value; }
        public String ItemCode { get => m_ItemCode.GetString(); set => m_ItemCode.Value = value; }
        public String ItemName { get => m_ItemName.GetString(); set => m_ItemName.Value = value; }
        public Decimal LineTotal { get => m_LineTotal.GetDecimal(); set => m_LineTotal.Value = value; }
        public Decimal qExport { get => m_qExport.GetDecimal(); set => m_qExport.Value = value; }
        public String chNFe { get => m_chNFe.GetString(); set => m_chNFe.Value = value; }
        /// <summary>
        /// EntradaDfe is a Boolean column read back through GetBoolean.
        /// </summary>
        public Boolean EntradaDfe { get => m_EntradaDfe.GetBoolean(); set => m_EntradaDfe.Value = value; }
        public String nDraw { get => m_nDraw.GetString(); set => m_nDraw.Value = value; }
        public String nRE { get => m_nRE.GetString(); set => m_nRE.Value = value; }
    }
}
