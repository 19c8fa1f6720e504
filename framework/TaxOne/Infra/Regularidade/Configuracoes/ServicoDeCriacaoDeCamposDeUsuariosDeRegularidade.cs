/*
 * Makes sure that the regularity user fields of the table in CamposDeUsuarioDeRegularidade.Tabela
 * exist in one SAP company. It first counts their CUFD rows through the program's shared SQL
 * connection. Only when some are missing does it open a separate DI API session, using the shared
 * server and database credentials plus the entity's SAP user. In that session it adds the three
 * fields it knows and then counts again. The result says whether the full set is registered after
 * that.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using Nampula.DI;
using Nampula.DI.SqlDialects;
using SAPbobsCOM;
using TaxOne.Dominio.ConfiguracoesGerais.Entidades;
using TaxOne.Dominio.Regularidade;
using TaxOne.Dominio.Sbo.Empresas;

namespace TaxOne.Infra.Regularidade.Configuracoes
{
    // Os campos de usuário de regularidade do parceiro de negócios do SAP (OCRD), como o SAP os registra no CUFD: os que faltam
    // são criados pela DI API (UserFieldsMD) na empresa do SAP, com o usuário da entidade.
    public class ServicoDeCriacaoDeCamposDeUsuariosDeRegularidade
    {
        /// <summary>
        /// DI return code that CriarCampo accepts as success alongside 0, so a rerun after a
        /// partial creation does not fail on the fields that were already added.
        /// </summary>
        private const int CampoJaExiste = -2035;

        public bool CamposJaForamCriados(IEmpresaDoSap empresa)
        {
            // Fast path: when the count already matches, no DI connection is opened at all.
            if (QuantidadeDeCampos(empresa) == CamposDeUsuarioDeRegularidade.Todos.Length)
                return true;

            var parametros = Connection.Instance.ConnectionParameter;
            // When empresa is not an Entidade, UserName and Password stay null and the DI login is
            // attempted without a user.
            var entidade = empresa as Entidade;
            var company = new CompanyClass
            {
                Server = parametros.Server,
                CompanyDB = empresa.CompanyDb,
                DbUserName = parametros.DBUser,
                DbPassword = parametros.DBPassword,
                UserName = entidade?.UserName,
                Password = entidade?.Password
            };
            // Only HANA is set explicitly; otherwise the CompanyClass default server type is used.
            if (Connection.Instance.IsHana)
                company.DbServerType = BoDataServerTypes.dst_HANADB;
            // Connect returns 0 on success; any other code aborts before any field is touched and
            // carries the DI error text.
            if (company.Connect() != 0)
                throw new Exception($"Empresa [{empresa.CompanyDb}] do SAP não conectada: {company.GetLastErrorDescription()}");
            try
            {
                CriarCampo(company, CamposDeUsuarioDeRegularidade.Situacao, "Situação da Regularidade", BoFieldTypes.db_Alpha, 20);
                CriarCampo(company, CamposDeUsuarioDeRegularidade.Descricao, "Descrição da Regularidade", BoFieldTypes.db_Alpha, 254);
                CriarCampo(company, CamposDeUsuarioDeRegularidade.DataDaConsulta, "Data da Consulta de Regularidade", BoFieldTypes.db_Date, 0);
            }
            finally
            {
                // Runs even when CriarCampo throws on the first or second field, so the session is
                // closed; fields added before the failure stay created.
                company.Disconnect();
            }
            // Counts again through SQL rather than trusting the Add codes, so fields that already
            // existed and fields just added both count.
            return QuantidadeDeCampos(empresa) == CamposDeUsuarioDeRegularidade.Todos.Length;
        }

        private static int QuantidadeDeCampos(IEmpresaDoSap empresa)
        {
            var g = SqlDialectFactory.Generator;
            // Gives e.g. Select Count(*) From <db>.CUFD Where "TableID" = '<Tabela>' And "AliasID"
            // In ('a', 'b'); the dialect generator supplies the quoting and the full table name.
            var sql = $"Select Count(*) From {g.MakeFullTableName(empresa.CompanyDb, "CUFD")} Where {g.SetQuote("TableID")} = '{CamposDeUsuarioDeRegularidade.Tabela}'" +
                      $" And {g.SetQuote("AliasID")} In ({string.Join(", ", CamposDeUsuarioDeRegularidade.Todos.Select(c => "'" + c + "'"))})";
            return Connection.Instance.SqlExecuteScalar<int>(sql);
        }

        private static void CriarCampo(ICompany company, string nome, string descricao, BoFieldTypes tipo, int tamanho)
        {
            // A fresh metadata object per field, released in finally before the next one is
            // created.
            var campo = (UserFieldsMD)company.GetBusinessObject(BoObjectTypes.oUserFields);
            try
            {
                campo.TableName = CamposDeUsuarioDeRegularidade.Tabela;
                campo.Name = nome;
                campo.Description = descricao;
                campo.Type = tipo;
                // Size 0 or less leaves EditSize unset, which the date field relies on.
                if (tamanho > 0)
                    campo.EditSize = tamanho;
                var retorno = campo.Add();
                if (retorno != 0 && retorno != CampoJaExiste)
                    throw new Exception($"Erro ao criar o campo [U_{nome}] na tabela [{CamposDeUsuarioDeRegularidade.Tabela}]: {company.GetLastErrorDescription()}");
            }
            finally
            {
                // fora do Windows (Mono) o objeto da DI não é COM
                if (Marshal.IsComObject(campo))
                    Marshal.ReleaseComObject(campo);
            }
        }
    }
}
