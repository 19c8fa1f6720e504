/*
 * Builds the default DANFE and DANFC-e report layouts in code rather than reading stored files.
 * Each public property passes a report name and a paper size in millimetres to Layout. Layout
 * returns the UTF-8 bytes of a minimal FastReport document: a dictionary of six business-object
 * data sources, and one page with bands for the items and the installments. The properties are
 * expression-bodied, so every read builds a new array, and a caller can change the bytes it got
 * without affecting later reads.
 */
using System.Text;

namespace InvoiceOne.DI.Impressao
{
    // Os leiautes padrão de DANFE/DANFC-e (FastReport .frx) dos quais parte toda empresa com DANFE customizada:
    // uma página no formato do modelo com as fontes de dados que a impressão registra (a nota, seus itens,
    // duplicatas, volumes e pagamentos); o usuário os edita depois (LayoutImpressao).
    public static class Resources
    {
        /// <summary>
        /// Portrait layouts pass width 210 and height 297, and landscape ones swap the two. That
        /// order alone sets the Landscape flag in Layout.
        /// </summary>
        public static byte[] danfe_nfe400_retrato_simples_v001 => Layout("danfe_nfe400_retrato_simples_v001", 210, 297);
        public static byte[] danfe_nfe400_retrato_simples_rastro_v001 => Layout("danfe_nfe400_retrato_simples_rastro_v001", 210, 297);
        public static byte[] danfe_nfe400_retrato_simples_Arma_v001 => Layout("danfe_nfe400_retrato_simples_Arma_v001", 210, 297);
        public static byte[] danfe_nfe400_paisagem_simples_v001 => Layout("danfe_nfe400_paisagem_simples_v001", 297, 210);
        public static byte[] danfe_nfe400_paisagem_simples_Veiculos_Novos_v001 => Layout("danfe_nfe400_paisagem_simples_Veiculos_Novos_v001", 297, 210);
        public static byte[] danfe_nfe400_paisagem_Tamanho_Fixo => Layout("danfe_nfe400_paisagem_Tamanho_Fixo", 297, 210);
        public static byte[] danfe_nfe400_paisagem_canhoto_topo => Layout("danfe_nfe400_paisagem_canhoto_topo", 297, 210);
        /// <summary>
        /// The NFC-e layouts use an 80 mm roll width with the same height of 297. Since 80 &gt; 297
        /// is false, the page comes out portrait.
        /// </summary>
        public static byte[] danfe_nfce400 => Layout("danfe_nfce400", 80, 297);
        public static byte[] danfe_nfce400_rastro => Layout("danfe_nfce400_rastro", 80, 297);

        private static byte[] Layout(string nome, int larguraMm, int alturaMm)
        {
            var fontes = new StringBuilder();
            // The name and ReferenceName of each source are the same text. Only Detalhes and
            // Duplicatas get a band on the page. The other sources are registered so that someone
            // editing the layout can bind to them.
            foreach (var fonte in new[] { "ParametrosDeImpressao", "NotaFiscalEletronica", "Detalhes", "Duplicatas", "VolumeDoTransportes", "DadosDosPagamentos" })
            {
                fontes.Append("    <BusinessObjectDataSource Name=\"").Append(fonte).Append("\" ReferenceName=\"").Append(fonte).Append("\" Enabled=\"true\"/>\r\n");
            }

            // Encoding.UTF8.GetBytes writes no byte order mark, so the declared utf-8 header is
            // the only encoding marker in the bytes.
            return Encoding.UTF8.GetBytes("<?xml version=\"1.0\" encoding=\"utf-8\"?>\r\n" +
                "<Report ScriptLanguage=\"CSharp\" ReportInfo.Name=\"" + nome + "\">\r\n  <Dictionary>\r\n" + fontes + "  </Dictionary>\r\n" +
                "  <ReportPage Name=\"Page1\" Landscape=\"" + (larguraMm > alturaMm ? "true" : "false") + "\" PaperWidth=\"" + larguraMm + "\" PaperHeight=\"" + alturaMm + "\">\r\n" +
                "    <DataBand Name=\"Itens\" DataSource=\"Detalhes\"/>\r\n    <DataBand Name=\"Faturas\" DataSource=\"Duplicatas\"/>\r\n" +
                "  </ReportPage>\r\n</Report>\r\n");
        }
    }
}
