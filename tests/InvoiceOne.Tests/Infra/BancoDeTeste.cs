using System;
using System.Configuration;
using System.IO;
using System.Text.RegularExpressions;
using InvoiceOne.DI;
using Nampula.DI;
using Npgsql;
using TaxOne.DI;

namespace InvoiceOne.Tests.Infra
{
    // The HANA stand-in (PostgreSQL 127.0.0.1:5432, database invoiceone) made ready once per run: fresh schemas DBInvOne
    // (created by its start, as the add-on's first start creates it), SBO_TaxOne and a SAP company.
    public static class BancoDeTeste
    {
        public const string CompanyDb = "SBO_TESTE";
        private static readonly object Trava = new object();
        private static bool _pronto;

        // The folder of InvoiceOne.sln, found by walking up from the test assembly.
        public static string Raiz { get; } = AcharRaiz();

        // The official XSDs: ../shared/schemas beside the repository.
        public static string Schemas => Path.GetFullPath(Path.Combine(Raiz, "..", "shared", "schemas"));

        // The PostgreSQL database, as Nampula.DI picks it (appSetting Nampula.HanaDatabase, default invoiceone).
        public static string Banco => ConfigurationManager.AppSettings["Nampula.HanaDatabase"] ?? "invoiceone";

        public static ConnectionParameter Parametros()
        {
            return new ConnectionParameter
            {
                DbServerType = DbServerType.dst_HANADB, Server = "127.0.0.1:5432", DBUser = "postgres", DBPassword = "invoiceone",
                CompanyDb = CompanyDb, UserName = "testes", ApplicationName = "InvoiceOne.Tests"
            };
        }

        // Runs SQL straight on PostgreSQL (set-up and checks of the tests).
        public static object Sql(string sql, string banco = null)
        {
            using (var con = new NpgsqlConnection("Host=127.0.0.1;Port=5432;Username=postgres;Password=invoiceone;Database=" + (banco ?? Banco)))
            using (var cmd = new NpgsqlCommand(sql, con))
            {
                con.Open();
                return cmd.ExecuteScalar();
            }
        }

        // stubs/hana/sap-company.sql in schema (psql's :"schema" given by hand).
        public static void CriarEmpresaSap(string schema)
        {
            Sql(Regex.Replace(File.ReadAllText(Path.Combine(Raiz, "stubs", "hana", "sap-company.sql")), @"^--.*$", "", RegexOptions.Multiline)
                .Replace(":\"schema\"", "\"" + schema + "\""));
        }

        // Fresh schemas, TaxOne's database, then DBInvOne created by its start.
        public static void Iniciar()
        {
            lock (Trava)
            {
                if (_pronto)
                    return;
                if (Sql($"SELECT 1 FROM pg_database WHERE datname = '{Banco}'", "postgres") == null)
                    Sql($"CREATE DATABASE \"{Banco}\"", "postgres");
                Sql("DROP SCHEMA IF EXISTS \"DBInvOne\" CASCADE; DROP SCHEMA IF EXISTS \"SBO_TaxOne\" CASCADE; DROP SCHEMA IF EXISTS \"" + CompanyDb + "\" CASCADE;");
                Sql(File.ReadAllText(Path.Combine(Raiz, "stubs", "hana", "hana-functions.sql")));
                CriarEmpresaSap(CompanyDb);
                var parametros = Parametros();
                DBTaxOne.Instance.Start(parametros);
                // DBInvOne, as the add-on's first start creates it
                new DBInvOne { NotCheckVersion = true }.Start(parametros);
                _pronto = true;
            }
        }

        private static string AcharRaiz()
        {
            var dir = new DirectoryInfo(Path.GetDirectoryName(typeof(BancoDeTeste).Assembly.Location));
            while (dir != null && !File.Exists(Path.Combine(dir.FullName, "InvoiceOne.sln")))
                dir = dir.Parent;
            return dir?.FullName ?? "/work/main";
        }
    }
}
