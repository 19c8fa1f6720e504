/*
 * Sets process.ReferenciaDocumentoNoXml to whether the first loadable XML contains any NFref
 * element in any namespace, leaving it untouched when nothing loads.
 */
namespace InvoiceOne.DI.Processes
{
    public static class ReferenciaDeDocumentoNoXml
    {
        private const string TagNFref = "NFref";

        public static void PreencherPeloXml(Process process, params byte[][] xmlsCompactados)
        {
            var documento = TipoDeNotaDeDebitoOuCredito.CarregarXml(xmlsCompactados);
            if (documento == null) return;

            process.ReferenciaDocumentoNoXml = documento.GetElementsByTagName(TagNFref, "*").Count > 0;
        }
    }
}
