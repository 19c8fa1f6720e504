/*
 * Answers version questions about a company database. It reads the highest CINF.Version once per
 * database name and caches it for the life of the process, and the threshold checks compare that
 * integer with fixed constants or with a caller's number. WasCreatedInSap9 reads a single
 * document's own VersionNum instead. IsMultFilialEnabled asks the administration record whether
 * multiple branches are on.
 */
using System;
using System.Collections.Concurrent;
using Nampula.DI.B1.Documents;
using Nampula.DI.B1.Helpers;
using Nampula.DI.SqlDialects;

namespace Nampula.DI.B1.Version
{
    // versão do SAP Business One de um banco de empresa (CINF.Version: major, minor, patch level, ex. 9.2 PL04 = 920040)
    public static class SboVersion
    {
        private const int Sap9Pl4 = 900040;
        private const int Sap91Pl09 = 910090;
        private const int Sap92Pl04 = 920040;
        private const int Sap10PL04 = 1000040;

        /// <summary>
        /// Keys are compared case-insensitively, so database names that differ only in case share
        /// one entry. Entries are never removed, so a version stays cached until the process ends.
        /// </summary>
        private static readonly ConcurrentDictionary<string, int> m_Versions = new ConcurrentDictionary<string, int>(StringComparer.OrdinalIgnoreCase);

        // a versão da empresa com a qual a conexão trabalha (ConnectionParameter.CompanyDb)
        private static int GetVersion(string pDBName = null)
        {
            var dbName = pDBName ?? Connection.Instance.ConnectionParameter.CompanyDb;
            // A null name becomes the empty key. When CINF has no rows, MAX returns null,
            // SqlExecuteScalar converts it to 0, and that 0 is cached too.
            return m_Versions.GetOrAdd(dbName ?? string.Empty, db =>
            {
                var generator = SqlDialectFactory.Generator;
                var sql = string.Format("SELECT MAX({0}) FROM {1}", generator.SetQuote("Version"), generator.MakeFullTableName(db, "CINF"));
                return Connection.Instance.SqlExecuteScalar<int>(sql);
            });
        }

        public static bool EqualOrMoreThenVersion(string pVersion)
        {
            // pVersion uses the same encoding as the constants, for example "910090" for 9.1 PL09.
            // A null string converts to 0 and so always passes.
            return GetVersion() >= Convert.ToInt32(pVersion);
        }

        public static bool EqualOrMoreThenSap9Pl4() => GetVersion() >= Sap9Pl4;

        public static bool EqualOrMoreThenSap91Pl09() => GetVersion() >= Sap91Pl09;

        public static bool EqualOrMoreThenSap92Pl04() => GetVersion() >= Sap92Pl04;

        public static bool EqualOrMoreThenSap10PL04() => GetVersion() >= Sap10PL04;

        public static bool IsMultFilialEnabled(string pDBName)
        {
            if (string.IsNullOrEmpty(pDBName))
                return false;
            var administration = B1Helper.GetAdministration(pDBName);
            return administration != null && administration.MltpBrnchs == eYesNo.Yes;
        }

        // o documento guarda a versão que o criou (VersionNum, "9.30.150.05"); a partir da 9 ele pode ser cancelado
        public static bool WasCreatedInSap9(string pDBName, eDocumentObjectType pObjType, int pDocEntry)
        {
            var generator = SqlDialectFactory.Generator;
            var sql = string.Format("SELECT {0} FROM {1} WHERE {2} = {3}", generator.SetQuote("VersionNum"),
                DocumentObjectType.GetTableNameMaster(pObjType, pDBName), generator.SetQuote("DocEntry"), pDocEntry);
            var versionNum = Connection.Instance.SqlExecuteScalar<string>(sql);
            if (string.IsNullOrEmpty(versionNum))
                return false;
            int major;
            return int.TryParse(versionNum.Split('.')[0], out major) && major >= 9;
        }
    }
}
