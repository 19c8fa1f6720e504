/*
 * Smaller counterpart of the Nfsp parameters: an entity with its id, a DateTime period, DateAdd,
 * and Sucesso and Mensagem fields.
 */
using System;
using TaxOne.DI.Entidades;

namespace InvoiceOne.DI.Importers.NfseWeb.Infra
{

    public class ParametosDeConsultaNfst
    {
        public int EntidadeId { get; set; }
        public Entidade Entidade { get; set; }
        public DateTime PeriodoInicio { get; set; }
        public DateTime PeriodoFim { get; set; }
        public DateTime DateAdd { get; set; }
        public bool Sucesso { get; set; }
        public string Mensagem { get; set; }
    }
}
