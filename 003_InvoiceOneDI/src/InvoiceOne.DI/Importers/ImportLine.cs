/*
 * Models one imported document line as a set of typed columns layered on the Line base. Each
 * column is a private TableAdapterField built from a key in FieldsName, a label in
 * FieldsDescription and either a DbType or a maximum text length. A public property reads each
 * column through a typed getter and writes it by assigning Value. Adding a column therefore takes
 * four pieces that must agree: its key, its label, its field and its property. NcmId and CardCode
 * are the exception: they are plain auto-properties with no backing field.
 */
using Nampula.DI;
using Nampula.DI.B1.Documents;
using System;
using System.Data;
using TaxOne.Tipos;

namespace InvoiceOne.DI.Importers
{
    /// <summary>
    /// Adds product, tax, freight and order-reference columns on top of whatever Line already
    /// defines, reusing the same TableAdapterField pattern for each.
    /// </summary>
    public class ImportLine : Line
    {
        /// <summary>
        /// Stores the lookup mode as a raw Int32 so the column keeps a numeric database type, while
        /// FoundBy below offers the enum view of the same value.
        /// </summary>
        private readonly TableAdapterField m_FoundById = new TableAdapterField(FieldsName.FoundById, FieldsDescription.FoundById, DbType.Int32);
        /// <summary>
        /// Both directions go through FoundById, so the two properties never disagree. The getter
        /// is a plain enum cast and accepts any stored integer, including one that matches no
        /// FoundByEnum member. Setting a member whose underlying value is 2 stores 2.
        /// </summary>
        public FoundByEnum FoundBy { get => (FoundByEnum)FoundById; set => FoundById = value.To<int>(); }
        public int FoundById { get => m_FoundById.GetInt32(); set => m_FoundById.Value = value; }

        /// <summary>
        /// The integer argument is a maximum text length rather than a DbType. Here cProd allows 20
        /// characters, while xProd, Ean and EanTrib below allow 200.
        /// </summary>
        private readonly TableAdapterField m_cProd = new TableAdapterField(FieldsName.cProd, FieldsDescription.cProd, 20);
        public string cProd { get => m_cProd.GetString(); set => m_cProd.Value = value; }

        private readonly TableAdapterField m_xProd = new TableAdapterField(FieldsName.xProd, FieldsDescription.xProd, 200);
        public string xProd { get => m_xProd.GetString(); set => m_xProd.Value = value; }

        private readonly TableAdapterField m_Ean = new TableAdapterField(FieldsName.Ean, FieldsDescription.Ean, 200);
        public string Ean { get => m_Ean.GetString(); set => m_Ean.Value = value; }

        private readonly TableAdapterField m_EanTrib = new TableAdapterField(FieldsName.EanTrib, FieldsDescription.EanTrib, 200);
        public string EanTrib { get => m_EanTrib.GetString(); set => m_EanTrib.Value = value; }

        private readonly TableAdapterField m_Ncm = new TableAdapterField(FieldsName.Ncm, FieldsDescription.Ncm, 20);
        public string Ncm { get => m_Ncm.GetString(); set => m_Ncm.Value = value; }

        /// <summary>
        /// Freight, insurance and other charges for this line are kept as Decimal columns and read
        /// back with GetDecimal.
        /// </summary>
        private readonly TableAdapterField m_vFrete = new TableAdapterField(FieldsName.vFrete, FieldsDescription.vFrete, DbType.Decimal);
        public decimal vFrete { get => m_vFrete.GetDecimal(); set => m_vFrete.Value = value; }

        private readonly TableAdapterField m_vSeg = new TableAdapterField(FieldsName.vSeg, FieldsDescription.vSeg, DbType.Decimal);
        public decimal vSeg { get => m_vSeg.GetDecimal(); set => m_vSeg.Value = value; }

        private readonly TableAdapterField m_vOutro = new TableAdapterField(FieldsName.vOutro, FieldsDescription.vOutro, DbType.Decimal);
        public decimal vOutro { get => m_vOutro.GetDecimal(); set => m_vOutro.Value = value; }

        /// <summary>
        /// The access-key column is sized at exactly 44 characters, unlike the round 20 or 200 used
        /// for the other text columns.
        /// </summary>
        private readonly TableAdapterField m_ChaveAcesso = new TableAdapterField(FieldsName.ChaveAcesso, FieldsDescription.ChaveAcesso, 44);
        public string ChaveAcesso { get => m_ChaveAcesso.GetString(); set => m_ChaveAcesso.Value = value; }

        /// <summary>
        /// AgruparCusto is a Boolean flag stored next to the Int32 AgrNo, which its label describes
        /// as the umbrella contract number.
        /// </summary>
        private readonly TableAdapterField m_AgruparCusto = new TableAdapterField(FieldsName.AgruparCusto, FieldsDescription.AgruparCusto, DbType.Boolean);
        public bool AgruparCusto { get => m_AgruparCusto.GetBoolean(); set => m_AgruparCusto.Value = value; }

        private readonly TableAdapterField m_AgrNo = new TableAdapterField(FieldsName.AgrNo, FieldsDescription.AgrNo, DbType.Int32);
        public int AgrNo { get => m_AgrNo.GetInt32(); set => m_AgrNo.Value = value; }

        private readonly TableAdapterField m_CdAnvisa = new TableAdapterField(FieldsName.CdAnvisa, FieldsDescription.CdAnvisa, 20);
        public string CdAnvisa { get => m_CdAnvisa.GetString(); set => m_CdAnvisa.Value = value; }

        private readonly TableAdapterField m_XPed = new TableAdapterField(FieldsName.XPed, FieldsDescription.XPed, 200);
        public string XPed { get => m_XPed.GetString(); set => m_XPed.Value = value; }

        private readonly TableAdapterField m_NItemPed = new TableAdapterField(FieldsName.NItemPed, FieldsDescription.NItemPed, 20);
        public string NItemPed { get => m_NItemPed.GetString(); set => m_NItemPed.Value = value; }

        /// <summary>
        /// This field is typed DbType.Boolean like AgruparCusto, but its getter calls GetBool
        /// instead of GetBoolean.
        /// </summary>
        private readonly TableAdapterField m_ManBtchNum = new TableAdapterField(FieldsName.ManBtchNum, FieldsDescription.ManBtchNum, DbType.Boolean);
        public bool ManBtchNum { get => m_ManBtchNum.GetBool(); set => m_ManBtchNum.Value = value; }

        /// <summary>
        /// NcmCode is declared with DbType.String and no length, whereas Ncm above is limited to 20
        /// characters. Both carry the same description text, so only the key names tell them apart.
        /// </summary>
        private readonly TableAdapterField m_NcmCode = new TableAdapterField(FieldsName.NcmCode, FieldsDescription.NcmCode, System.Data.DbType.String);
        public string NcmCode { get => m_NcmCode.GetString(); set => m_NcmCode.Value = value; }
        /// <summary>
        /// NcmId defaults to 0 and CardCode to null. Neither has a TableAdapterField or a
        /// FieldsName entry, so they are not part of the column set declared here.
        /// </summary>
        public int NcmId { get; set; } = 0;
        public string CardCode { get; set; }

        /// <summary>
        /// cClassTrib and cClassTribReg are two unbounded string columns. Their labels distinguish
        /// a general tax classification from one for the regular regime.
        /// </summary>
        private readonly TableAdapterField m_cClassTrib = new TableAdapterField(FieldsName.cClassTrib, FieldsDescription.cClassTrib, System.Data.DbType.String);
        public string cClassTrib { get => m_cClassTrib.GetString(); set => m_cClassTrib.Value = value; }
        private readonly TableAdapterField m_cClassTribReg = new TableAdapterField(FieldsName.cClassTribReg, FieldsDescription.cClassTribReg, System.Data.DbType.String);
        public string cClassTribReg { get => m_cClassTribReg.GetString(); set => m_cClassTribReg.Value = value; }

        /// <summary>
        /// Each constant is the column key handed to a TableAdapterField constructor and matches
        /// its property name exactly. Changing a value here renames the column key while the C#
        /// property keeps its name.
        /// </summary>
        public struct FieldsName
        {
            public static readonly string FoundById = "FoundById";
            public static readonly string cProd = "cProd";
            public static readonly string xProd = "xProd";
            public static readonly string Ean = "Ean";
            public static readonly string Ncm = "Ncm";
            public static readonly string vFrete = "vFrete";
            public static readonly string vSeg = "vSeg";
            public static readonly string vOutro = "vOutro";
            public static readonly string ChaveAcesso = "ChaveAcesso";
            public static readonly string AgruparCusto = "AgruparCusto";
            public static readonly string AgrNo = "AgrNo";
            public static readonly string CdAnvisa = "CdAnvisa";
            public static readonly string XPed = "XPed";
            public static readonly string NItemPed = "NItemPed";
            public static readonly string EanTrib = "EanTrib";
            public static readonly string ManBtchNum = "ManBtchNum";
            public static readonly string NcmCode = "NcmCode";
            public static readonly string cClassTrib = "cClassTrib";
            public static readonly string cClassTribReg = "cClassTribReg";
        }

        /// <summary>
        /// Holds the Portuguese labels passed as the second constructor argument of each field.
        /// They mirror FieldsName entry for entry, though the order of the entries differs.
        /// </summary>
        public struct FieldsDescription
        {
            public static readonly string FoundById = "Modo de Procura";
            public static readonly string cProd = "Código Produto (cProd)";
            public static readonly string xProd = "Nome do Produto (xProd)";
            public static readonly string Ean = "Código de Barras (EAN)";
            public static readonly string Ncm = "Código NCM";
            public static readonly string vFrete = "Valor do Frete";
            public static readonly string vSeg = "Valor do Seguro";
            public static readonly string vOutro = "Valor de Outros";
            public static readonly string ChaveAcesso = "Chave de Acesso";
            public static readonly string AgruparCusto = "Agrupar Custo";
            public static readonly string AgrNo = "Nº do contrado guarda-chuva";
            public static readonly string CdAnvisa = "Código Anvisa";
            public static readonly string XPed = "Nº Pedido (xPed)";
            public static readonly string NItemPed = "Nº Item Pedido (nItemPed)";
            public static readonly string EanTrib = "Código de Barras Tributável";
            public static readonly string ManBtchNum = "Controla Lote";
            public static readonly string NcmCode = "Código NCM";
            /// <summary>
            /// The label keeps its leading space exactly as written.
            /// </summary>
            public static readonly string cClassTrib = " Classificação Tributária";
            public static readonly string cClassTribReg = "Classificação Tributária (Trib. Regular)";
        }
    }
}
