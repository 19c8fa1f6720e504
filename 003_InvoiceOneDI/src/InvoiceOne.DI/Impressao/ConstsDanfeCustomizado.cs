/*
 * Holds the string constants used for customized DANFe printing: document model codes, report
 * template file names and readable layout names. They sit in nested structs with only const
 * members, so callers read them as ConstsDanfeCustomizado.NomeArquivo.RETRATO and never create an
 * instance.
 */
namespace InvoiceOne.DI.Impressao
{
    public class ConstsDanfeCustomizado
    {
        /// <summary>
        /// The model codes are strings, not numbers, so any comparison against them must use the
        /// text form, such as "55".
        /// </summary>
        public struct ModeloDocumento
        {
            public const string NFE = "55";
            public const string NFCE = "65";
        }

        /// <summary>
        /// These are bare template file names with no directory part, so code that loads a template
        /// must join them to a folder itself.
        /// </summary>
        public struct NomeArquivo
        {
            public const string RETRATO = "danfe_nfe400_retrato_simples_v001.frx";
            public const string RETRATO_RASTRO = "danfe_nfe400_retrato_simples_rastro_v001.frx";
            public const string RETRATO_ARMA = "danfe_nfe400_retrato_simples_Arma_v001.frx";
            public const string PAISAGEM = "danfe_nfe400_paisagem_simples_v001.frx";
            public const string PAISAGEM_FIXO = "danfe_nfe400_paisagem_Tamanho_Fixo.frx";
            public const string PAISAGEM_CANHOTO_TOPO = "danfe_nfe400_paisagem_canhoto_topo.frx";
            public const string NFCE = "danfe_nfce400.frx";
            public const string RETRADO_VEICULOS = "danfe_nfe400_paisagem_simples_Veiculos_Novos_v001.frx";
            public const string NFCE_RASTRO = "danfe_nfe400_rastro.frx";
        }

        /// <summary>
        /// These labels pair with the NomeArquivo entries mostly by matching constant name.
        /// </summary>
        public struct NomeModeloDanfe
        {
            public const string RETRATO = "Modelo DANFe Retrato";
            public const string RETRATO_RASTRO = "Modelo DANFe Retrato - Rastro";
            public const string RETRATO_ARMA = "Modelo DANFe Retrato - Arma";
            public const string PAISAGEM = "Modelo DANFe Paisagem";
            public const string PAISAGEM_FIXO = "Modelo DANFe Paisagem Tamanho Fixo";
            public const string PAISAGEM_CANHOTO_TOPO = "Modelo DANFe Paisagem Canhoto no Topo";
            public const string RETRATO_VEICULOS = "Modelo DANFe Paisagem - Veículos Novos";
            public const string NFCE = "Modelo DANFCe";
            public const string NFCE_RASTRO = "Modelo DANFCe - Rastro";
        }
    }
}
