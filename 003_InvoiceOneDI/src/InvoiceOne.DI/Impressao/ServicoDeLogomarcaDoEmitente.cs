/*
 * Finds the issuer logo bytes for printing a document. It tries two sources in order. The first is
 * a file path stored on the document header, read from disk only when the company setting allows
 * it. The second is the image archive linked to the company's entity record. Null comes back when
 * neither source gives bytes.
 */
using System;
using System.IO;
using System.Linq;
using InvoiceOne.DI.Processes;
using InvoiceOne.DI.Settings;
using Nampula.DI;
using Nampula.DI.B1.Documents;
using TaxOne.DI;
using TaxOne.DI.Archives;
using TaxOne.DI.Entidades;
using TaxOne.Tipos;
using TaxOne.Tipos.Log;

namespace InvoiceOne.DI.Impressao
{
    public class ServicoDeLogomarcaDoEmitente
    {
        private readonly ILog _log = LogFactory.GetLog<ServicoDeLogomarcaDoEmitente>();

        public byte[] ObterLogomarca(Process process, SettingCompany settingCompany)
        {
            var logomarca = ObterLogomarcaDefinidaPeloUsuario(process, settingCompany);

            // A non-null user logo wins, and the entity lookup then never runs.
            if (logomarca != null)
                return logomarca;

            return ObterLogomarcaDoCadastroDaEntidade(process.CompanyId);
        }

        public byte[] ObterLogomarcaDoCadastroDaEntidade(int companyId)
        {
            var entidade = DBTaxOne.GetByKey<Entidade>(companyId, "Entidades");
            if (entidade == null)
                return null;

            var arquivo = ObterArquivoDaLogomarca(entidade.ImageArchiveId);
            if (arquivo == null)
                return null;

            var logomarca = arquivo.File.ToArray();

            // An empty archive file counts as no logo, so callers get either null or a non-empty
            // array.
            return logomarca.Length > 0 ? logomarca : null;
        }

        public byte[] ObterLogomarcaDefinidaPeloUsuario(Process process, SettingCompany settingCompany)
        {
            // A null setting, or the flag turned off, skips the document query entirely.
            if (settingCompany == null || !settingCompany.ConsiderarLogomarcaDoUsuario)
                return null;

            var caminhoDaFoto = ObterCaminhoDaLogomarcaDoDocumento(process, settingCompany.CompanyDb);

            // A blank column or a path missing on this machine yields null, so the entity fallback
            // applies.
            if (string.IsNullOrWhiteSpace(caminhoDaFoto) || !File.Exists(caminhoDaFoto))
                return null;

            return File.ReadAllBytes(caminhoDaFoto);
        }

        private Archive ObterArquivoDaLogomarca(int archiveId)
        {
            var archive = DBTaxOne.CreateObject<Archive>();
            var query = new TableQuery(archive);

            query.Where.Add(new QueryParam(archive.Collumns[Archive.FieldsName.Id], archiveId));

            // Yields null when no archive has this id.
            return archive.FillCollection(query).FirstOrDefault();
        }

        private string ObterCaminhoDaLogomarcaDoDocumento(Process process, string companyDb)
        {
            try
            {
                // The table name is "O" plus the suffix for the document type, inside the database
                // named by companyDb.
                var sql = string.Format(@"SELECT [U_LogoDANFE]
                               FROM [{0}]..[O{1}]
                               WHERE [DocEntry] = {2}", companyDb, DocumentObjectType.GetTableNameSufix(process.DocTypeEnum), process.DocEntry);

                var querySql = sql.ConverterQuerySqlParaHana();

                // The null-conditional Trim keeps a null column value as null.
                var caminho = Connection.Instance
                                        .SqlExecuteScalar<string>(querySql)?
                                        .Trim();

                return caminho;
            }
            catch (Exception e)
            {
                // Any query failure is logged and treated as no path, so the entity logo is used
                // instead.
                _log.Error($"Não foi possível obter a logomarca definida no documento [{process.DocEntry}].", e);
                return null;
            }
        }
    }
}
