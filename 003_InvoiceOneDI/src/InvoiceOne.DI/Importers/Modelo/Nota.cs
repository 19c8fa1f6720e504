/*
 * Top-level record tying the model together: one Prestador, one Tomador, one Retencao and a list
 * of Servico entries, plus identifiers, raw and authorized XML, and creation and update
 * timestamps.
 */
using System;
using System.Collections.Generic;

namespace InvoiceOne.DI.Importers.Modelo
{
    public class Nota
    {
        public string Id { get; set; }
        public Prestador Prestador { get; set; }
        public Tomador Tomador { get; set; }
        public Retencao Retencao { get; set; }
        public string Protocolo { get; set; }
        public List<Servico> Servicos { get; set; }
        public string ValorServicos { get; set; }
        /// <summary>
        /// Only ValorReembolso is a decimal; ValorServicos and ValorDeducoes are strings and need
        /// parsing before any arithmetic.
        /// </summary>
        public decimal ValorReembolso { get; set; }
        public string ValorDeducoes { get; set; }
        public string Xml { get; set; }
        public DateTime CriadoEm { get; set; }
        public DateTime AtualiadoEm { get; set; }
        public string XmlAutorizado { get; set; }
        public string Modelo { get; set; }
    }
}
