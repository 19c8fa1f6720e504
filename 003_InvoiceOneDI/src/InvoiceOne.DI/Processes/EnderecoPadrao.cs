/*
 * Holds two parallel groups of address and contact strings, one prefixed Retirada and one Entrega,
 * as plain settable properties. The two Tem methods report whether each group is in use by testing
 * only its tax-id and UF fields.
 */
using System;

namespace InvoiceOne.DI.Processes
{
    public class EnderecoPadrao
    {
        public String RetiradaRua { get; set; }
        public String RetiradaParceiro { get; set; }
        public String RetiradaNumero { get; set; }
        public String RetiradaCnpj { get; set; }
        public String RetiradaComplementa { get; set; }
        public String RetiradaCpf { get; set; }
        public String RetiradaCep { get; set; }
        public String RetiradaBairro { get; set; }
        public String RetiradaCidade { get; set; }
        public String RetiradaUf { get; set; }
        public String RetiradaMunicipio { get; set; }
        public String RetiradaPais { get; set; }
        public String RetiradaTelefone { get; set; }
        public String RetiradaEmail { get; set; }

        public String EntregaRua { get; set; }
        public String EntregaParceiro { get; set; }
        public String EntregaNumero { get; set; }
        public String EntregaCnpj { get; set; }
        public String EntregaComplemento { get; set; }
        public String EntregaCpf { get; set; }
        public String EntregaCep { get; set; }
        public String EntregaBairro { get; set; }
        public String EntregaCidade { get; set; }
        public String EntregaUf { get; set; }
        public String EntregaMunicipio { get; set; }
        public String EntregaPais { get; set; }
        public String EntregaTelefone { get; set; }
        public String EntregaEmail { get; set; }

        /// <summary>
        /// The Retirada group counts as present when any of RetiradaCnpj, RetiradaCpf or RetiradaUf
        /// is non-empty; a street, city or contact alone is not enough.
        /// </summary>
        public bool TemRetirada()
        {
            return !String.IsNullOrEmpty(RetiradaCnpj)
                || !String.IsNullOrEmpty(RetiradaCpf)
                || !String.IsNullOrEmpty(RetiradaUf);
        }

        /// <summary>
        /// Same test for the Entrega group, on EntregaCnpj, EntregaCpf and EntregaUf.
        /// </summary>
        public bool TemEntrega()
        {
            return !String.IsNullOrEmpty(EntregaCnpj)
                || !String.IsNullOrEmpty(EntregaCpf)
                || !String.IsNullOrEmpty(EntregaUf);
        }
    }
}
