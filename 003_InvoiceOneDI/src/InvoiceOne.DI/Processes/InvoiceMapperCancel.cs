using System.IO;

namespace InvoiceOne.DI.Processes
{
    // Cancelamento da NF-e de um processo: grava o XML do pedido de cancelamento (evento 110111) num arquivo da pasta.
    public class InvoiceMapperCancel : InvoiceMapperEventCancel
    {
        private static readonly FileService FileService = new FileService();

        private readonly Process _process;

        public InvoiceMapperCancel(Process pProcess)
            : base(pProcess)
        {
            _process = pProcess;
        }

        public string CreateXml(string pPathToSend)
        {
            var arquivo = Path.Combine(pPathToSend, $"loteCancelamento-{_process.BatchId}.xml");

            return FileService.WriteFile(arquivo, ObterXmlDeCancelamento());
        }
    }
}
