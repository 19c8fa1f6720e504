/*
 * Holds one invoice item for the perishing or loss wizard. It carries the invoice's VIBS, VCBS,
 * quantity and unit in the Nota fields, the item's VIBS and VCBS, a perished quantity and unit,
 * and VIBSEstorno and VCBSEstorno amounts. FromDataRow builds it from a single DataRow. It needs
 * four columns, QPerecimento, UPerecimento, VIBSEstorno and VCBSEstorno, that the table built by
 * ServicoDeConsultaItensImportacaoAlcZfm does not define, so its rows must come from a table that
 * has them.
 */
using System.Data;
using TaxOne.Tipos;

namespace InvoiceOne.UI.Services
{
    public class ItemPerecimentoPerdaWizard
    {
        public long ProcessBatchId { get; set; }
        public int Serial { get; set; }

        public int NItem { get; set; }
        public string Descricao { get; set; }

        public decimal VIBS { get; set; }
        public decimal VCBS { get; set; }
        public decimal QPerecimento { get; set; }
        public string UPerecimento { get; set; }
        public decimal VIBSEstorno { get; set; }
        public decimal VCBSEstorno { get; set; }

        public decimal VIBSNota { get; set; }
        public decimal VCBSNota { get; set; }
        public decimal QtdeNota { get; set; }
        public string UnidadeNota { get; set; }

        /// <summary>
        /// Field&lt;T&gt; throws if a named column is absent or a numeric cell holds DBNull, so all
        /// fourteen columns must exist and hold values. The three text columns are read through
        /// To&lt;string&gt;.
        /// </summary>
        public static ItemPerecimentoPerdaWizard FromDataRow(System.Data.DataRow row)
        {
            return new ItemPerecimentoPerdaWizard
            {
                ProcessBatchId = row.Field<long>("ProcessBatchId"),
                Serial = row.Field<int>("Serial"),
                NItem = row.Field<int>("NItem"),
                Descricao = row["Descricao"].To<string>(),
                VIBS = row.Field<decimal>("VIBS"),
                VCBS = row.Field<decimal>("VCBS"),
                QPerecimento = row.Field<decimal>("QPerecimento"),
                UPerecimento = row["UPerecimento"].To<string>(),
                VIBSEstorno = row.Field<decimal>("VIBSEstorno"),
                VCBSEstorno = row.Field<decimal>("VCBSEstorno"),
                VIBSNota = row.Field<decimal>("VIBSNota"),
                VCBSNota = row.Field<decimal>("VCBSNota"),
                QtdeNota = row.Field<decimal>("QtdeNota"),
                UnidadeNota = row["UnidadeNota"].To<string>()
            };
        }
    }
}
