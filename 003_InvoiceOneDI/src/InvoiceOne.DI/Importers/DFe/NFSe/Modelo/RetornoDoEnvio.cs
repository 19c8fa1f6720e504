/*
 * Holds the reply to a submission: environment, application version, processing time, ErroRet
 * errors, Alerta alerts and two string payloads, one for NFS-e XML and one for event XML.
 */
namespace InvoiceOne.DI.Importers.DFe.NFSe.Modelo
{
    using System.Collections.Generic;

    public class RetornoDoEnvio
    {
        public int tipoAmbiente { get; set; }

        public string versaoAplicativo { get; set; }

        public System.DateTime dataHoraProcessamento { get; set; }

        public List<ErroRet> erro { get; set; }

        public string nfseXmlGZipB64 { get; set; }

        public string eventoXmlGZipB64 { get; set; }

        public List<Alerta> alertas { get; set; }

    }

    /// <summary>
    /// One alert: message, code, description, complement and a list of string parameters.
    /// </summary>
    public class Alerta
    {
         public string mensagem { get; set; }

        public  List<string> parametros { get; set; }

        public string codigo { get; set; }

        public string descricao { get; set; }

        public string complemento { get; set; }
    }

}
