/*
 * Plain data holder pairing an identifier with a layout choice and a document kind, both enums
 * nested here.
 */
namespace InvoiceOne.DI.ApiRest.DadosDaEmpresa
{
    public class ConfiguracaoDocumentoAuxiliar
    {
        public string Id { get; set; }
        public TipoDoArquivo Tipo { get; set; }
        public TipoDocumentoEnum TipoDocumento { get; set; }

        /// <summary>
        /// Members are lowercase, so Enum.ToString and Enum.Parse use exactly these spellings.
        /// </summary>
        public enum TipoDoArquivo
        {
            personalizado,
            retrato,
            paisagem
        }

        public enum TipoDocumentoEnum
        {
            danfc,
            danf
        }
    }
}
