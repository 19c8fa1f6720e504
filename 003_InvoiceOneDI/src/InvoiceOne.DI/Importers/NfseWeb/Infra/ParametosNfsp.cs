/*
 * Mutable bag for one query: entity and its id, a DateTime period, a number range, IBGE code,
 * certificate, receipt settings and an update flag, plus Sucesso and Mensagem fields for an
 * outcome.
 */
using System;
using System.Security.Cryptography.X509Certificates;
using TaxOne.DI.Entidades;

namespace InvoiceOne.DI.Importers.NfseWeb.Infra
{

    public class ParametosDeConsultaNfsp
    {
        public int EntidadeId { get; set; }
        public Entidade Entidade { get; set; }
        public DateTime PeriodoInicio { get; set; }
        public DateTime PeriodoFim { get; set; }
        /// <summary>
        /// The number bounds are strings, so nothing here checks their numeric order.
        /// </summary>
        public string NumeroInicial { get; set; }
        public string NumeroFinal { get; set; }
        public DateTime DateAdd { get; set; }
        public bool Sucesso { get; set; }
        public string Mensagem { get; set; }
        public int CodigoIbge { get; set; }
        public X509Certificate2 Certificado { get; set; }
        public ReceiptSetting Configuracoes { get; set; }
        public bool DeveAtualizarNumero { get; set; }
    }
}
