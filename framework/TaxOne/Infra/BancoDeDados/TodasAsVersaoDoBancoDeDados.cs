/*
 * Builds a SQL Server connection from the shared server credentials, opens it on the company's
 * database, and reads SERVERPROPERTY('ProductMajorVersion') as text into
 * VersaoDeBancoDeDados.Codigo.
 */
using System;
using System.Data.SqlClient;
using TaxOne.Dominio.BancoDeDados;
using TaxOne.Dominio.Contexto;
using TaxOne.Dominio.Sbo.Empresas;

namespace TaxOne.Infra.BancoDeDados
{
    // Pergunta ao SQL Server do banco da empresa a sua versão principal.
    public class TodasAsVersaoDoBancoDeDados : ITodasAsVersaoDoBancoDeDados
    {
        private readonly IDbConnectionString _conexao;

        public TodasAsVersaoDoBancoDeDados(IDbConnectionString conexao)
        {
            _conexao = conexao;
        }

        public VersaoDeBancoDeDados Obter(IEmpresaDoSap empresaDoSap)
        {
            // A null company falls back to the connection's CompanyDb, so Obter(null) queries the
            // currently configured company.
            var construtor = new SqlConnectionStringBuilder
            {
                DataSource = _conexao.Server,
                InitialCatalog = empresaDoSap?.CompanyDb ?? _conexao.CompanyDb,
                UserID = _conexao.DbUser,
                Password = _conexao.DbPassword
            };

            using (var conexao = new SqlConnection(construtor.ConnectionString))
            using (var comando = new SqlCommand("SELECT CAST(SERVERPROPERTY('ProductMajorVersion') AS NVARCHAR(10))", conexao))
            {
                // Connection failures throw from Open and are not caught here.
                conexao.Open();
                // A NULL or missing scalar becomes an empty Codigo rather than an exception.
                return new VersaoDeBancoDeDados { Codigo = Convert.ToString(comando.ExecuteScalar()) ?? string.Empty };
            }
        }
    }
}
