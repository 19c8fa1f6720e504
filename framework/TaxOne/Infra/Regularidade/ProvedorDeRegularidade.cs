using System;
using System.Configuration;
using System.Net;
using System.Text;
using Newtonsoft.Json;
using TaxOne.Dominio.Regularidade;

namespace TaxOne.Infra.Regularidade
{
    // O provedor de regularidade (HTTP/JSON): GET {endereço}cnpj/{CNPJ} responde {"Situacao", "Descricao"}, um status de erro com {"Erro"}.
    // Endereço: appSetting TaxOne.Regularidade.Provedor (o provedor desta máquina, porta 18370, quando não definido).
    public class ProvedorDeRegularidade
    {
        public SituacaoDeRegularidade Consultar(string cnpj)
        {
            var endereco = (ConfigurationManager.AppSettings["TaxOne.Regularidade.Provedor"] ?? "http://127.0.0.1:18370/").TrimEnd('/');
            using (var cliente = new WebClient { Encoding = Encoding.UTF8 })
            {
                try
                {
                    return JsonConvert.DeserializeObject<SituacaoDeRegularidade>(cliente.DownloadString(endereco + "/cnpj/" + Uri.EscapeDataString(cnpj)));
                }
                catch (WebException ex) when (ex.Response is HttpWebResponse resposta)
                {
                    var erro = new System.IO.StreamReader(resposta.GetResponseStream(), Encoding.UTF8).ReadToEnd();
                    throw new Exception($"Provedor de regularidade recusou o CNPJ [{cnpj}]: {(int)resposta.StatusCode} {JsonConvert.DeserializeAnonymousType(erro, new { Erro = "" })?.Erro ?? erro}", ex);
                }
            }
        }
    }
}
