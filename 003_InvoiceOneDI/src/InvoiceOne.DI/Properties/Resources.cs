using System.IO;
using System.Text;

namespace InvoiceOne.DI.Properties
{
    // Data files shipped inside the assembly (EmbeddedResource, LogicalName InvoiceOne.DI.Properties.<file>)
    public static class Resources
    {
        // cClassTrib rules (IBS/CBS) in the layout of the SVRS classTrib query, loaded when the table is created
        public static byte[] regras_cclass
        {
            get { return Ler("regras_cclass.json"); }
        }

        // SEFAZ situation codes of the NF-e: header line, then cStat|Descricao|CodigoStatusEfeito
        public static string _Codigo_de_situacao_da_sefaz_da_nfe
        {
            get { return Encoding.UTF8.GetString(Ler("Codigo_de_situacao_da_sefaz_da_nfe.txt")); }
        }

        private static byte[] Ler(string arquivo)
        {
            using (var stream = typeof(Resources).Assembly.GetManifestResourceStream("InvoiceOne.DI.Properties." + arquivo))
            using (var memoria = new MemoryStream())
            {
                stream.CopyTo(memoria);
                return memoria.ToArray();
            }
        }
    }
}
