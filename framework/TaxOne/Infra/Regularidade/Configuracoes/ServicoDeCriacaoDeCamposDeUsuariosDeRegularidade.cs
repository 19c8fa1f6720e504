using System.Linq;
using Nampula.DI;
using Nampula.DI.SqlDialects;
using TaxOne.Dominio.Regularidade;
using TaxOne.Dominio.Sbo.Empresas;

namespace TaxOne.Infra.Regularidade.Configuracoes
{
    // Os campos de usuário de regularidade dos parceiros de negócios do SAP (OCRD), como o SAP os registra no CUFD.
    public class ServicoDeCriacaoDeCamposDeUsuariosDeRegularidade
    {
        public bool CamposJaForamCriados(IEmpresaDoSap empresa)
        {
            var g = SqlDialectFactory.Generator;
            var sql = $"Select Count(*) From {g.MakeFullTableName(empresa.CompanyDb, "CUFD")} Where {g.SetQuote("TableID")} = '{CamposDeUsuarioDeRegularidade.Tabela}'" +
                      $" And {g.SetQuote("AliasID")} In ({string.Join(", ", CamposDeUsuarioDeRegularidade.Todos.Select(c => "'" + c + "'"))})";
            return Connection.Instance.SqlExecuteScalar<int>(sql) == CamposDeUsuarioDeRegularidade.Todos.Length;
        }
    }
}
