/*
 * Data carriers for the two CT-e tomador events and their answer. EventoDoCte holds the fields
 * that ComunicadorDaSefazDoCte.Registrar writes into infEvento, and each subclass adds the one
 * field its event group needs. Each request type pairs its event subtype with the certificate used
 * both to sign and to send it. RetornoDoEventoDoCte receives the parsed answer together with the
 * raw XML and the URL.
 */
using System.Security.Cryptography.X509Certificates;
using TaxOne.Sefaz;

namespace TaxOne.Dominio.CTe.ReconhecimentoDeTranspoteEletronico.Sefaz
{
    // Evento do tomador de um CT-e (eventoCTe 4.00): 610110 prestação do serviço em desacordo, 610111 o seu cancelamento.
    public abstract class EventoDoCte
    {
        /// <summary>
        /// Defaults to 4.00 and is written both as eventoCTe's versao attribute and as
        /// versaoEvento.
        /// </summary>
        public string versao { get; set; } = "4.00";
        public string versaoSchema { get; set; }
        /// <summary>
        /// Written as two digits to cOrgao, and it also selects where the event is sent.
        /// </summary>
        public short cUF { get; set; }
        public short tpAmb { get; set; }
        public string mdeloCte { get; set; }
        /// <summary>
        /// Chooses whether CpfCnpj is written under the CNPJ tag or the CPF tag.
        /// </summary>
        public bool IsCnpj { get; set; }
        public string CpfCnpj { get; set; }
        public string chCTe { get; set; }
        public string dhEvento { get; set; }
        /// <summary>
        /// Nothing in these classes sets this field, so the caller has to supply it; it goes into
        /// both the Id and the tpEvento element.
        /// </summary>
        public string tpEvento { get; set; }
        /// <summary>
        /// Registrar also falls back to "1" when this is null or empty, and it pads the value to
        /// three digits only inside the Id.
        /// </summary>
        public string nSeqEvento { get; set; } = "1";
    }

    public class EventoDoDesacordoDoCte : EventoDoCte
    {
        /// <summary>
        /// Written as the xObs element of evPrestDesacordo.
        /// </summary>
        public string xOBS { get; set; }
    }

    public class EventoDoCancelamentoDoDesacordoDoCte : EventoDoCte
    {
        /// <summary>
        /// Written as the nProtEvPrestDes element of evCancPrestDesacordo.
        /// </summary>
        public string nProtEvPrestDes { get; set; }
    }

    public abstract class RequisicaoDoEventoDoCte
    {
        /// <summary>
        /// The constructor is protected, so each subclass fixes which event subtype it accepts, and
        /// the communicator's casts depend on that.
        /// </summary>
        protected RequisicaoDoEventoDoCte(EventoDoCte evento, X509Certificate2 certificado)
        {
            Evento = evento;
            Certificate2 = certificado;
        }

        public EventoDoCte Evento { get; set; }
        /// <summary>
        /// Passed both to Assinar and to Enviar.
        /// </summary>
        public X509Certificate2 Certificate2 { get; set; }
    }

    public class RequisicaoDoDesacordoDoCte : RequisicaoDoEventoDoCte
    {
        public RequisicaoDoDesacordoDoCte(EventoDoDesacordoDoCte evento, X509Certificate2 certificado) : base(evento, certificado)
        {
        }
    }

    public class RequisicaoDoCancelamentoDoDesacordoDoCte : RequisicaoDoEventoDoCte
    {
        public RequisicaoDoCancelamentoDoDesacordoDoCte(EventoDoCancelamentoDoDesacordoDoCte evento, X509Certificate2 certificado) : base(evento, certificado)
        {
        }
    }

    // retEventoCTe/infEvento.
    public class RetornoDoEventoDoCte
    {
        public short tpAmb { get; set; }
        public string verAplic { get; set; }
        public short cOrgao { get; set; }
        /// <summary>
        /// Parsed as short by XmlDaSefaz.ValorShort, like tpAmb and cOrgao, while the other fields
        /// stay as text.
        /// </summary>
        public short cStat { get; set; }
        public string xMotivo { get; set; }
        public string chCTe { get; set; }
        public string tpEvento { get; set; }
        public string nSeqEvento { get; set; }
        public string dhRegEvento { get; set; }
        public string nProt { get; set; }
        /// <summary>
        /// The raw request and response XML are kept next to the parsed fields.
        /// </summary>
        public string XmlEnvio { get; set; }
        public string XmlRetorno { get; set; }
        public string url { get; set; }
    }
}
