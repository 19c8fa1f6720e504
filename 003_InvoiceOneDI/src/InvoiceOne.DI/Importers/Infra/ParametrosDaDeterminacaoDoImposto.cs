/*
 * Holds the input for one document line's tax-code determination and the output it produces. The
 * parameter object supplies the values that rule keys are built from, including user-field values.
 * The result object returns the chosen tax codes, plus the CFOP and ICMS CST derived from them.
 */
using System;
using System.Collections.Generic;

namespace InvoiceOne.DI.Importers.Infra
{
    /// <summary>
    /// Valores do registro + documento usados para montar as chaves de determinação de imposto.
    /// </summary>
    internal class ParametrosDaDeterminacaoDoImposto
    {
        public int Utilizacao { get; set; }
        public string CardCode { get; set; }
        public string ItemCode { get; set; }
        public string WhsCode { get; set; }
        public int BplId { get; set; }
        public string Endereco { get; set; }
        public DateTime DataDoDocumento { get; set; }

        /// <summary>
        /// Read only when a rule key is a user field on a table outside the master-data set.
        /// Entries are matched by Campo, preferring one whose Tabela matches.
        /// </summary>
        public List<CampoDeUsuarioDaDeterminacao> CamposDeUsuario { get; set; }
    }

    internal class CampoDeUsuarioDaDeterminacao
    {
        public string Tabela { get; set; }
        public string Campo { get; set; }
        public string Valor { get; set; }
    }

    internal class ResultadoDaDeterminacaoDoImposto
    {
        public string TaxCode { get; set; }
        public string ExpTaxCode { get; set; }
        public string Cfop { get; set; }
        public string CstDeIcms { get; set; }
    }
}
