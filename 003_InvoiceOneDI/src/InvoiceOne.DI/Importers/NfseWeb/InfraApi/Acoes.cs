/*
 * Actions object whose single entry, consultaProtocolo, gives a route, method, description and
 * protocol for checking a protocol.
 */
namespace InvoiceOne.DI.Importers.NfseWeb.InfraApi
{
    public class Acoes
    {
        public ConsultaProtocolo consultaProtocolo { get; set; }
     
    }

    public class ConsultaProtocolo
    {
        public string rota { get; set; }
        public string metodo { get; set; }
        public string descricao { get; set; }
        public string protocolo { get; set; }
      
    }
}
