using System.Collections.Generic;
using TaxOne.Dominio.Sbo.Empresas;

namespace TaxOne.Dominio.ConfiguracoesGerais.Entidades
{
    // Uma empresa (entidade) do TaxOne e a empresa e o usuário do SAP com que ela trabalha.
    public class Entidade : IEmpresaDoSap
    {
        public int ID { get; set; }
        public string CompanyDb { get; set; }
        public int UserId { get; set; }
        public string UserName { get; set; }
        public string Password { get; set; }
    }

    public interface ITodasAsEntidades
    {
        List<Entidade> ObterHabilitadosParaRegularizacaoDeParceiroDeNegocio();
    }
}
