/*
 * Response shape that fails on either of two fields: a nonzero Status, or a Codigo of exactly 422.
 * So a body with Status 0 and Codigo 422 still counts as an error, while Status 0 with Codigo 200
 * is a success.
 */
namespace InvoiceOne.DI.ApiRest
{
    public class EmitirEventoDfe
    {
        /// <summary>
        /// 422 is the HTTP Unprocessable Entity status code.
        /// </summary>
        private const int UNPROCESSABLE_ENTITY = 422;
        public bool WithError => Status != 0 || Codigo == UNPROCESSABLE_ENTITY;
        public string Timestamp { get; set; }
        public int Status { get; set; }
        public int Codigo { get; set; }
        public string Error { get; set; }
        public string Exception { get; set; }
        public string Message { get; set; }
        public string Path { get; set; }
        public int TempoMedioMs { get; set; }
        public string Mensagem { get; set; }
    }
}
