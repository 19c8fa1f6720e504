/*
 * Holds the HTTP status code and JSON text from a manifest API call.
 */
namespace InvoiceOne.DI.ApiRestDfe
{
    public class ResultadoDaApiDeManifesto
    {
        public const int SUCESSO = 200;
        public const int ACEITO = 202;
        public const int ERRO_INTERNO = 500;

        /// <summary>
        /// Defaults to 200 with empty Json, so an untouched result reads as success with no body.
        /// </summary>
        public ResultadoDaApiDeManifesto()
        {
            CodigoHttp = SUCESSO;
            Json = string.Empty;
        }

        public int CodigoHttp { get; set; }
        public string Json { get; set; }
    }
}
