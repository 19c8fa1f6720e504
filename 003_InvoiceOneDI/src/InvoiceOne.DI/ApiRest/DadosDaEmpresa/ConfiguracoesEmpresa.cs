/*
 * Certificate record in one of two shapes. File-based certificates carry Base64 content and a
 * password, while HSM-backed ones carry a host, a port, module credentials and object names. Tipo
 * tells them apart through the four numeric codes declared at the end of the class. Flags mark
 * whether the certificate is stored, was changed or should be deleted.
 */
namespace InvoiceOne.DI.ApiRest.DadosDaEmpresa
{
    using System;

    public class Certificado
    {        
        public string Nome { get; set; }
        /// <summary>
        /// Compare against the TIPO_ fields below, from 0 for no certificate up to 3 for HSM.
        /// </summary>
        public short Tipo { get; set; }
        public string SenhaCertificado { get; set; }
        public string Base64 { get; set; }   
        /// <summary>
        /// Both dates default to DateTime.MinValue when never assigned.
        /// </summary>
        public DateTime DataDeUpload { get; set; }
        public DateTime DataDeValidade { get; set; }
        public string Fornecedor { get; set; }
        public string Host { get; set; }
        public string Porta { get; set; }
        public string UsuarioModuloHSM { get; set; }
        public string SenhaModuloHSM { get; set; }
        public string ObjetoPrivateKey { get; set; }
        public string ObjetoCertificate { get; set; }
        public string Keystore { get; set; }
        public bool TemCertificadoNoBanco { get; set; }
        public string Cnpj { get; set; }
        public bool OuveAlteracaoDoCertificado { get; set; }
        public bool DeletarCertificado { get; set; }

        /// <summary>
        /// These are static readonly rather than const, so they cannot serve as switch case labels.
        /// </summary>
        public static readonly short TIPO_NAO_TEM_CERTIFICADO = 0;
        public static readonly short TIPO_CERTIFICADO_A1 = 1;
        public static readonly short TIPO_CERTIFICADO_ClientDFe = 2;
        public static readonly short TIPO_CERTIFICADO_HSM = 3;
    }
}
