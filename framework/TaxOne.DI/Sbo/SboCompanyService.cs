/*
 * Keeps one connected DI API Company per company database in a single shared instance. AddCompany
 * connects an entity's company if needed and stores it, and the indexer hands it out;
 * CompanyExtentions.Connect calls them in that order. Every read and write of the dictionary
 * happens under the same lock.
 */
using System;
using System.Collections.Generic;
using Nampula.DI;
using SAPbobsCOM;
using TaxOne.DI.Entidades;

namespace TaxOne.DI.Sbo
{
    // As empresas da DI API do SAP com que o programa trabalha, uma por banco de empresa.
    public class SboCompanyService
    {
        public static readonly SboCompanyService Instance = new SboCompanyService();

        /// <summary>
        /// Keys ignore case, so the same database named in another casing finds the same
        /// connection.
        /// </summary>
        private readonly Dictionary<string, Company> m_Companies = new Dictionary<string, Company>(StringComparer.OrdinalIgnoreCase);
        private readonly object m_Lock = new object();

        public Company this[string pCompanyDb]
        {
            get
            {
                lock (m_Lock)
                {
                    // A null name is looked up as the empty string because Dictionary throws on a
                    // null key; the lookup then fails with the not-connected message.
                    if (!m_Companies.TryGetValue(pCompanyDb ?? string.Empty, out var company))
                        throw new Exception($"A empresa [{pCompanyDb}] não está conectada ao SAP Business One.");
                    return company;
                }
            }
        }

        public void Add(string pCompanyDb, Company pCompany)
        {
            // Add replaces any company stored under that name without disconnecting the one it
            // replaces.
            lock (m_Lock)
                m_Companies[pCompanyDb] = pCompany;
        }

        // Conecta a empresa da entidade com os parâmetros de conexão do programa, uma vez.
        public void AddCompany(Entidade pEntidade)
        {
            lock (m_Lock)
            {
                // A stored company that has lost its connection is not reused: a new one is built
                // and replaces it below.
                if (m_Companies.TryGetValue(pEntidade.CompanyDb, out var existente) && existente.Connected)
                    return;

                var parametros = Connection.Instance.ConnectionParameter;
                // The server and database login come from the program's connection; the SAP user
                // falls back to the program's when the entity has none, but the password is always
                // the entity's.
                var company = new Company
                {
                    Server = parametros.Server,
                    CompanyDB = pEntidade.CompanyDb,
                    UserName = string.IsNullOrEmpty(pEntidade.UserName) ? parametros.UserName : pEntidade.UserName,
                    Password = pEntidade.Password,
                    DbUserName = parametros.DBUser,
                    DbPassword = parametros.DBPassword,
                    DbServerType = parametros.IsHana ? BoDataServerTypes.dst_HANADB : BoDataServerTypes.dst_MSSQL2016
                };

                // Connect returns nonzero on failure, and then nothing is stored. The lock is held
                // during Connect, so other callers wait for it.
                if (company.Connect() != 0)
                    throw new Exception($"Erro ao conectar na empresa [{pEntidade.CompanyDb}] do SAP Business One: [{company.GetLastErrorCode()}] {company.GetLastErrorDescription()}");

                m_Companies[pEntidade.CompanyDb] = company;
            }
        }
    }
}
