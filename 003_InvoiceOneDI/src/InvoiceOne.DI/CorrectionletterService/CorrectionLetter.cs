/*
 * A data holder for one correction letter, with no logic of its own. It carries the issuing
 * company's identification and address, the invoice it refers to, the recipient or sender data,
 * the event's sequence, status and protocol, footer text and a logo image, next to a constant
 * report file name.
 */
using System;

namespace InvoiceOne.DI.CorrectionletterService
{
    public class CorrectionLetter
    {
        /// <summary>
        /// This is a const, so it belongs to the type and is read without any CorrectionLetter
        /// instance.
        /// </summary>
        public const string FileNameInReport = "CartaDeCorrecao.frx";

        /// <summary>
        /// StatusId and Status are set independently, and nothing in this class keeps the two
        /// consistent.
        /// </summary>
        public int StatusId { get; set; }
        public string NomeDaEmpresa { get; set; }
        public string Endereco { get; set; }
        public string Numero { get; set; }
        public string Municipio { get; set; }
        public string Cep { get; set; }
        public string Bairro { get; set; }
        public string UF { get; set; }
        public string ChaveDeAcesso { get; set; }
        public string Telefone { get; set; }
        public string Ddd { get; set; }
        public string InscricaoEstadual { get; set; }
        public string Cnpj { get; set; }
        public string Modelo { get; set; }
        public string Serie { get; set; }
        public int NumeroDaNfe { get; set; }
        public string MesAnoDaEmissao { get; set; }
        public string Folha { get; set; }
        public string NomeDestinararioRemetente { get; set; }
        public string CnpjCpfDestinararioRemetente { get; set; }
        public string EnderecoDestinararioRemetente { get; set; }
        public string NumeroDestinararioRemetente { get; set; }
        public string BairroDestinararioRemetente { get; set; }
        public string CepDestinararioRemetente { get; set; }
        public string MunicipioDestinararioRemetente { get; set; }
        public string UFDestinararioRemetente { get; set; }
        public string FoneDestinararioRemetente { get; set; }
        public string IEDestinararioRemetente { get; set; }
        public string CondicaoDeUso { get; set; }
        public int Sequencia { get; set; }
        public string Status { get; set; }
        /// <summary>
        /// This is a non-nullable DateTime, so it reads as DateTime.MinValue until it is assigned.
        /// </summary>
        public DateTime DataRegistro { get; set; }
        public string NumeroProtocolo { get; set; }
        public string Vigente { get; set; }
        public string Observacao { get; set; }
        public string MensagemDoRodape { get; set; }
        /// <summary>
        /// Raw image bytes, which stay null unless a caller sets them.
        /// </summary>
        public byte[] Logo { get; set; }
    }
}
