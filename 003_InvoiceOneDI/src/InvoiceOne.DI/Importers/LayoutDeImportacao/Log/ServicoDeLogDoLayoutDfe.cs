/*
 * Records what changed in an import layout and writes that change log to the database in two
 * phases. The internal PrepararLog loads the stored copy of the layout by Id and compares it with
 * the edited one. It fills the log's general entries and one list per child collection: fields,
 * tags, municipalities and user fields. SalvarLog then stamps and saves the log header, and only
 * afterwards saves the child rows. It runs after the header save because the rows need the
 * header's Id. PrepararLog must therefore run before SalvarLog on the same LogDoLayoutDfe.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Nampula.DI;

namespace InvoiceOne.DI.Importers.LayoutDeImportacao.Log
{
    public class ServicoDeLogDoLayoutDfe
    {
        /// <summary>
        /// Returns null without touching the database when DeveSalvarLog is false. Otherwise it
        /// returns the same log object, now saved and carrying its Id.
        /// </summary>
        internal LogDoLayoutDfe SalvarLog(LogDoLayoutDfe logDoCadastro, LayoutDeImportacaoDfe layoutDeImportacao)
        {
            if (!logDoCadastro.DeveSalvarLog())
                return null;

            // Stamps the log with the layout Id, the executing assembly's version string, the
            // server's date, the local machine name and the connection's user name.
            logDoCadastro.LayoutId = layoutDeImportacao.Id;
            logDoCadastro.Versao = Assembly.GetExecutingAssembly().GetName().Version.ToString();
            logDoCadastro.DateAdd = DataBaseAdapter.GetServerDate();
            logDoCadastro.Maquina = Environment.MachineName;
            logDoCadastro.Usuario = Connection.Instance.ConnectionParameter.UserName;

            // The header is saved before its rows so that logDoCadastro.Id holds a value for
            // SalvarLinhasLog to copy into each row.
            DBInvOne.Save(logDoCadastro);

            SalvarLinhasLog(logDoCadastro);
            return logDoCadastro;
        }

        private void SalvarLinhasLog(LogDoLayoutDfe logDoCadastro)
        {
            // Every row in the five lists gets the header's Id as LogId. Rows saved without this
            // step would not be linked to the header.
            logDoCadastro.LogsDoCadastro.ForEach(c => { c.LogId = logDoCadastro.Id; });
            logDoCadastro.IntegracaoLinha.ForEach(c => { c.LogId = logDoCadastro.Id; });
            logDoCadastro.IntegracaoTag.ForEach(c => { c.LogId = logDoCadastro.Id; });
            logDoCadastro.IntegracaoMunicipio.ForEach(c => { c.LogId = logDoCadastro.Id; });
            logDoCadastro.IntegracaoCamposDeUsuarios.ForEach(c => { c.LogId = logDoCadastro.Id; });

            DBInvOne.Save(logDoCadastro.LogsDoCadastro);
            DBInvOne.Save(logDoCadastro.IntegracaoLinha);
            DBInvOne.Save(logDoCadastro.IntegracaoTag);
            DBInvOne.Save(logDoCadastro.IntegracaoMunicipio);
            DBInvOne.Save(logDoCadastro.IntegracaoCamposDeUsuarios);
        }

        /// <summary>
        /// Throws when no layout with this Id exists in the database, so it needs a layout that has
        /// already been saved. The fields, tags, municipalities and user fields are read from the
        /// edited layout, not from the stored copy.
        /// </summary>
        internal void PrepararLog(LayoutDeImportacaoDfe layoutDeImportacao, LogDoLayoutDfe logDoCadastro)
        {
            var layoutDeImportacaoBanco = DBInvOne.GetByKey<LayoutDeImportacaoDfe>(layoutDeImportacao.Id, null);
            if (layoutDeImportacaoBanco == null)
                throw new Exception($"Não encontrado Layout de Importação com o Código {layoutDeImportacao.Id}");
            layoutDeImportacaoBanco.GetByKey();

            PrepararLog(
                layoutDeImportacao,
                layoutDeImportacaoBanco,
                logDoCadastro);
        }

        /// <summary>
        /// Appends to the log's existing lists rather than replacing them, so calling it twice for
        /// one log duplicates the entries.
        /// </summary>
        private void PrepararLog(LayoutDeImportacaoDfe layoutDeImportacao, LayoutDeImportacaoDfe layoutDeImportacaoBanco, LogDoLayoutDfe logDoCadastro)
        {
            // The edited layout is compared against the stored copy, with the name StateRecord
            // passed along. The resulting entries become the log's general entries.
            var logsPadrao = layoutDeImportacao.PropriedadePublicaDiferente(layoutDeImportacaoBanco,
                                                                                    "StateRecord");

            logsPadrao.ForEach(f =>
            {
                // Each entry is tagged with the layout Id as text. A null Campo becomes an empty
                // string.
                f.Objeto = layoutDeImportacao.Id.ToString();
                f.Campo = f.Campo ?? "";
            });
            logDoCadastro.LogsDoCadastro.AddRange(logsPadrao);

            PrepararLogLinha(layoutDeImportacao.CamposDoLayoutDfe, logDoCadastro);
            PrepararLogTagPadrao(layoutDeImportacao.TagsDoLayoutDfe, logDoCadastro);
            PrepararLogMunicipio(layoutDeImportacao.MunicipiosDoLayoutDfe, logDoCadastro);
            PrepararLogCamposDeUsuarios(layoutDeImportacao.CamposDeUsuarioDoLayoutDfe, logDoCadastro);
        }

        private void PrepararLogLinha(List<LayoutDeImportacaoCampos> integracaoLinha, LogDoLayoutDfe logDoCadastro)
        {
            // Drops items that were added and then deleted before any save. For example, Id 0 with
            // Delete fails both tests and is removed, while Id 5 with Delete is kept. The same
            // filter is applied to the other three collections.
            integracaoLinha = integracaoLinha
                .Where(integ => integ.Id != 0 ||
                                integ.StateRecord != eState.Delete).ToList();

            // Only changed items produce a log row. New sets Adicionado, Delete sets Removido, and
            // any other changed state leaves both false. Saved Id 5 with Delete gives Removido
            // true and Adicionado false.
            integracaoLinha
                .Where(c => c.StateRecord != eState.Unchanged)
                .ToList()
                .ForEach(f =>
                {
                    var newLog = DBInvOne.CreateObject<LayoutDeImportacaoCamposLogDfe>();
                    newLog.Campo = f.Campo;
                    newLog.Caminho = f.Caminho;
                    newLog.Adicionado = f.StateRecord == eState.New;
                    newLog.Removido = f.StateRecord == eState.Delete;
                    logDoCadastro.IntegracaoLinha.Add(newLog);
                });
        }

        private void PrepararLogTagPadrao(List<LayoutDeImportacaoTag> integracaoTagPadrao, LogDoLayoutDfe logDoCadastro)
        {
            integracaoTagPadrao = integracaoTagPadrao
                .Where(integ => integ.Id != 0 ||
                                integ.StateRecord != eState.Delete).ToList();

            // Tags follow the same rule as fields: unchanged ones are skipped, and only the Tag
            // value is copied with the added and removed flags.
            integracaoTagPadrao
                .Where(c => c.StateRecord != eState.Unchanged &&
                            c.StateRecord != eState.Unchanged)
                .ToList()
                .ForEach(f =>
                {
                    var newLog = DBInvOne.CreateObject<LayoutDeImportacaoTagLogDfe>();
                    newLog.Tag = f.Tag;
                    newLog.Adicionado = f.StateRecord == eState.New;
                    newLog.Removido = f.StateRecord == eState.Delete;
                    logDoCadastro.IntegracaoTag.Add(newLog);
                });
        }
        /// <summary>
        /// Municipality rows keep the Ibge code and Descricao so each removed or added municipality
        /// can be identified in the log.
        /// </summary>
        private void PrepararLogMunicipio(List<LayoutDeImportacaoMunicipios> integracaoMunicipios, LogDoLayoutDfe logDoCadastro)
        {
            integracaoMunicipios = integracaoMunicipios
                .Where(integ => integ.Id != 0 ||
                                integ.StateRecord != eState.Delete).ToList();

            integracaoMunicipios
                .Where(c => c.StateRecord != eState.Unchanged)
                .ToList()
                .ForEach(f =>
                {
                    var newLog = DBInvOne.CreateObject<LayoutDeImportacaoMunicipiosLogDfe>();
                    newLog.Ibge = f.Ibge;
                    newLog.Descricao = f.Descricao;
                    newLog.Adicionado = f.StateRecord == eState.New;
                    newLog.Removido = f.StateRecord == eState.Delete;
                    logDoCadastro.IntegracaoMunicipio.Add(newLog);
                });
        }

        /// <summary>
        /// User-field rows copy Tabela, NomeCampo and CaminhoXml, which together say which table
        /// column is filled from which XML path.
        /// </summary>
        private void PrepararLogCamposDeUsuarios(List<LayoutDeImportacaoCampoDeUsuario> camposDeUsuarioDoLayoutDfe, LogDoLayoutDfe logDoCadastro)
        {
            camposDeUsuarioDoLayoutDfe = camposDeUsuarioDoLayoutDfe
                .Where(integ => integ.Id != 0 ||
                                integ.StateRecord != eState.Delete).ToList();

            camposDeUsuarioDoLayoutDfe
                .Where(c => c.StateRecord != eState.Unchanged)
                .ToList()
                .ForEach(f =>
                {
                    var newLog = DBInvOne.CreateObject<LayoutDeImportacaoCampoDeUsuarioLogDfe>();
                    newLog.Tabela = f.Tabela;
                    newLog.NomeCampo = f.NomeCampo;
                    newLog.CaminhoXml = f.CaminhoXml;
                    newLog.Adicionado = f.StateRecord == eState.New;
                    newLog.Removido = f.StateRecord == eState.Delete;
                    logDoCadastro.IntegracaoCamposDeUsuarios.Add(newLog);
                });
        }
    }
}
