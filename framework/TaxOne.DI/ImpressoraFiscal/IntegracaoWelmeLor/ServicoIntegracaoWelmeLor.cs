using System.IO;
using System.IO.Compression;
using System.Linq;

namespace TaxOne.DI.ImpressoraFiscal.IntegracaoWelmeLor
{
    public class ServicoIntegracaoWelmeLor
    {
        // Extrai os arquivos do zip ao lado dele (para que a importação da pasta os encontre), depois remove o zip.
        public void ExtrairRemoverArquivos(string caminhoDoZip)
        {
            var pasta = Path.GetDirectoryName(caminhoDoZip);
            using (var zip = ZipFile.OpenRead(caminhoDoZip))
                foreach (var entrada in zip.Entries.Where(e => e.Name != ""))
                    entrada.ExtractToFile(Path.Combine(pasta, entrada.Name), true);
            File.Delete(caminhoDoZip);
        }
    }
}
