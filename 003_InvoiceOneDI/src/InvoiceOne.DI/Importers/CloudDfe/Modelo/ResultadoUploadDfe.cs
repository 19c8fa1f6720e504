namespace InvoiceOne.DI.Importers.CloudDfe.Modelo
{
    /// <summary>
    /// Resultado consolidado de uma execução de upload de DF-e para o TaxplusDocsEletronicos.
    /// Usado para telemetria e logs.
    /// </summary>
    public class ResultadoUploadDfe
    {
        public int Enviados { get; set; }
        public int Erros { get; set; }
        public int Ignorados { get; set; }

        public int Total => Enviados + Erros + Ignorados;

        public string ObterMensagem()
        {
            return $"Upload concluído: {Enviados} enviado(s), {Erros} erro(s), {Ignorados} ignorado(s). Total: {Total}.";
        }
    }
}
