using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace TaxOne.Sefaz
{
    public interface IUrlDosServicos
    {
        string ObterUrl(string servico, string autorizador, int tpAmb);
    }

    // Endereços dos web services da SEFAZ por serviço, autorizador (código IBGE do estado, 91 = Ambiente Nacional,
    // SVC-AN / SVC-RS = os autorizadores de contingência do tpEmis 6 / 7) e ambiente
    // (tpAmb 1 = produção, 2 = homologação), lidos do ServicosDaSefaz.xml ao lado deste assembly:
    //   <ServicosDaSefaz><Servico nome="NFeAutorizacao4" uf="35" tpAmb="2" url="https://..." /> ...</ServicosDaSefaz>
    // uf="*" / tpAmb="*" valem para qualquer um; a entrada mais específica vence. <ServicosDaSefaz schemas="pasta"> indica a pasta dos XSD.
    public class UrlDoServicos : IUrlDosServicos
    {
        public const string NomeDoArquivo = "ServicosDaSefaz.xml";
        private static XDocument _configuracao;
        private static string _pastaDaConfiguracao;
        private static readonly object _lock = new object();

        public string ObterUrl(string servico, string autorizador, int tpAmb)
        {
            var candidatos = Configuracao().Root.Elements("Servico")
                .Where(c => string.Equals((string)c.Attribute("nome"), servico, StringComparison.OrdinalIgnoreCase))
                .Where(c => Combina((string)c.Attribute("uf"), autorizador) && Combina((string)c.Attribute("tpAmb"), tpAmb.ToString()))
                .OrderByDescending(c => ((string)c.Attribute("uf") == "*" ? 0 : 2) + ((string)c.Attribute("tpAmb") == "*" ? 0 : 1))
                .ToList();

            if (!candidatos.Any())
                throw new InvalidOperationException($"Endereço do serviço [{servico}] da SEFAZ não configurado para o autorizador [{autorizador}] e ambiente [{tpAmb}] em {NomeDoArquivo}.");

            return (string)candidatos.First().Attribute("url");
        }

        // endereço da consulta do QR code da NFC-e do estado (impresso no QR code)
        public string UrlQrCode(short cUF, int mod, short tpAmb, string versao)
        {
            return ObterUrl("NFCeQrCode", cUF.ToString(), tpAmb);
        }

        // pasta dos arquivos XSD dos leiautes (atributo schemas da raiz, relativo ao arquivo); vazio = sem validação
        public static string PastaDosSchemas()
        {
            var pasta = (string)Configuracao().Root.Attribute("schemas");
            return string.IsNullOrWhiteSpace(pasta) ? null : Path.Combine(_pastaDaConfiguracao, pasta);
        }

        private static bool Combina(string configurado, string valor)
        {
            return string.IsNullOrEmpty(configurado) || configurado == "*" || string.Equals(configurado, valor, StringComparison.OrdinalIgnoreCase);
        }

        private static XDocument Configuracao()
        {
            lock (_lock)
            {
                if (_configuracao != null)
                    return _configuracao;

                var pastas = new[]
                {
                    Path.GetDirectoryName(typeof(UrlDoServicos).Assembly.Location),
                    AppDomain.CurrentDomain.BaseDirectory
                };
                var arquivo = pastas.Where(p => !string.IsNullOrEmpty(p)).Select(p => Path.Combine(p, NomeDoArquivo)).FirstOrDefault(File.Exists);
                if (arquivo == null)
                    throw new FileNotFoundException($"Arquivo de configuração dos serviços da SEFAZ [{NomeDoArquivo}] não encontrado.", NomeDoArquivo);

                _configuracao = XDocument.Load(arquivo);
                _pastaDaConfiguracao = Path.GetDirectoryName(arquivo);
                return _configuracao;
            }
        }
    }
}
