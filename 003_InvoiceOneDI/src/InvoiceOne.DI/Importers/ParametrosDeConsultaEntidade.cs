/*
 * Groups an entity's text attributes with a CriterioEntidadeEnum value for one query; the
 * constructor defaults the text fields to empty strings and the criterion to Nenhum.
 */
using System;

namespace InvoiceOne.DI.Importers
{
    public class ParametrosDeConsultaEntidade
    {
        public String Nome { get; set; }
        public String CpfCnpj { get; set; }
        public String InscricaoEstadual { get; set; }
        public String Logradouro { get; set; }
        public String Cep { get; set; }
        public String Telefone { get; set; }
        public String CompanyDb { get; set; }
        public String Endereco { get; set; }
        public CriterioEntidadeEnum CriterioDeConsulta { get; set; }

        /// <summary>
        /// Nome is the only string left unassigned here, so it stays null while the others start
        /// empty; code reading Nome must allow for null.
        /// </summary>
        public ParametrosDeConsultaEntidade() 
        {
            CpfCnpj = string.Empty;
            InscricaoEstadual = string.Empty;
            Logradouro = string.Empty;
            Cep = string.Empty;
            Telefone = string.Empty;
            CompanyDb = string.Empty;
            Endereco = string.Empty;
            CriterioDeConsulta = CriterioEntidadeEnum.Nenhum;
        }
    }
}
