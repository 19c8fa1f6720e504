/*
 * Holds a partner's regularity fields, derives its state from two dates, and defines a repository
 * that returns these rows for a company and a FiltroDeParceiroParaRegularidade.
 */
using System;
using System.Collections.Generic;
using TaxOne.Dominio.Regularidade.Enums;
using TaxOne.Dominio.Sbo.Empresas;
using TaxOne.Dominio.Services.Parceiros;

namespace TaxOne.Dominio.Sbo.Parceiros
{
    // Um parceiro de negócios do SAP com o seu CNPJ (CRD7) e os campos de usuário de regularidade do OCRD.
    public class ParceiroDoSapComCamposDeUsuario
    {
        public string CardCode { get; set; }
        public string Cnpj { get; set; }
        public DateTime? UpdateDate { get; set; }
        public string Situacao { get; set; }
        public DateTime? DataDaConsulta { get; set; }

        /// <summary>
        /// A null DataDaConsulta gives Adicionado. Otherwise, UpdateDate on day 10 after a
        /// consultation on day 5 gives Modificado. Equal dates, or a null UpdateDate (the lifted
        /// comparison is false), give SemModificacao.
        /// </summary>
        public TipoDeModificacaoDoProvedorEnum TipoDeModificacao =>
            DataDaConsulta == null ? TipoDeModificacaoDoProvedorEnum.Adicionado
            : UpdateDate > DataDaConsulta ? TipoDeModificacaoDoProvedorEnum.Modificado
            : TipoDeModificacaoDoProvedorEnum.SemModificacao;
    }

    public interface ITodosOsParceirosDoSapComCamposDeUsuario
    {
        List<ParceiroDoSapComCamposDeUsuario> ObterPorFiltro(IEmpresaDoSap empresa, FiltroDeParceiroParaRegularidade filtro);
    }
}
