using System.IO;
using System.Text;

namespace InvoiceOne.DI.Properties
{
    // Arquivos de dados levados dentro do assembly (EmbeddedResource, LogicalName InvoiceOne.DI.Properties.<arquivo>)
    public static class Resources
    {
        // Regras de cClassTrib (IBS/CBS) no leiaute da consulta classTrib da SVRS, carregadas quando a tabela é criada
        public static byte[] regras_cclass
        {
            get { return Ler("regras_cclass.json"); }
        }

        // Códigos de situação da SEFAZ da NF-e: linha de cabeçalho, depois cStat|Descricao|CodigoStatusEfeito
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
