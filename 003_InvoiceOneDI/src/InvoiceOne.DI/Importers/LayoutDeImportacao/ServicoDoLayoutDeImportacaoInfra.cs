/*
 * Creates, updates, removes and queries import-layout records and their four child collections
 * through DBInvOne. A new layout is built by ObterNovoLayout, which compresses the XML with
 * ZipStr, then checked for a duplicate code, stamped with server date, machine and user, and saved
 * with its children in one transaction. Updates prepare a log entry before saving, and when the
 * log service returns a saved entry, its DateAdd becomes DataUltimaAlteracao. Removal marks the
 * layout and every child as Removed and saves them in one transaction.
 */
using InvoiceOne.DI.Importers.LayoutDeImportacao.Log;
using Nampula.DI;
using System;
using System.Collections.Generic;
using System.Linq;
using TaxOne.Tipos;

namespace InvoiceOne.DI.Importers.LayoutDeImportacao
{
    public class ServicoDoLayoutDeImportacaoInfra
    {
        public LayoutDeImportacaoDfe ObterNovoLayout(string xml, string versao, string codigo, string descricao, bool inativo, bool multiplosItens, string modelo, string tagItens)
        {
            LayoutDeImportacaoDfe item = DBInvOne.CreateObject<LayoutDeImportacaoDfe>();
            item.Xml = xml.ZipStr();
            item.VersaoLayout = versao;
            item.CodigoLayout = codigo;
            item.Descricao = descricao;
            item.Inativo = inativo;
            item.MultiplosItens = multiplosItens;
            item.Modelo = modelo;
            item.TagItemPadrao = tagItens;

            return item;
        }

        public void CriarNovoLayout(LayoutDeImportacaoDfe layoutDeImportacao)
        {
            // Validation runs before the transaction opens, so a duplicate code throws before
            // anything is written.
            ValidarCodigoDoLayout(layoutDeImportacao);

            using (var trans = TransManager.GetTrans())
            {
                // Date drops the time of day, so only the server's calendar date is stored.
                layoutDeImportacao.DateAdd = DataBaseAdapter.GetServerDate().Date;
                layoutDeImportacao.Maquina = Environment.MachineName;
                layoutDeImportacao.Usuario = Nampula.DI.Connection.Instance.ConnectionParameter.UserName;
                DBInvOne.Save(layoutDeImportacao);
                // SalvarLinhas copies layoutDeImportacao.Id into each child, so it must follow the
                // parent Save.
                SalvarLinhas(layoutDeImportacao);

                trans.Complete();
            }
        }

        private void ValidarCodigoDoLayout(LayoutDeImportacaoDfe layoutDeImportacao)
        {
            // Passing true skips the Inativo filter, so an inactive layout with the same code also
            // counts as a duplicate.
            var layouts = ObterLayouts(layoutDeImportacao.CodigoLayout, true);

            if (layouts.Any())
            {
                throw new Exception("Layout de Importação com o código " + layoutDeImportacao.CodigoLayout + " já existe!");
            }
        }

        public void SalvarLayout(LayoutDeImportacaoDfe layoutDeImportacao)
        {
            LogDoLayoutDfe logDoLayoutDfe = DBInvOne.CreateObject<LogDoLayoutDfe>();
            // PrepararLog sees the layout as it stands before this method saves it.
            _servicoIntegracaoLog.PrepararLog(layoutDeImportacao, logDoLayoutDfe);

            using (var trans = TransManager.GetTrans())
            {
                DBInvOne.Save(layoutDeImportacao);
                SalvarLinhas(layoutDeImportacao);

                var logSalvo = _servicoIntegracaoLog.SalvarLog(logDoLayoutDfe, layoutDeImportacao);

                // When no log is returned, DataUltimaAlteracao keeps its previous value and no
                // second write happens.
                if (logSalvo != null)
                {
                    layoutDeImportacao.DataUltimaAlteracao = logSalvo.DateAdd;
                    // This second write happens inside the same transaction, so it is committed or
                    // lost together with the save.
                    layoutDeImportacao.Update();
                }

                trans.Complete();
            }
        }

        /// <summary>
        /// The four collections are saved in a fixed order, each only after all their LayoutId
        /// values are set.
        /// </summary>
        private void SalvarLinhas(LayoutDeImportacaoDfe layoutDeImportacao)
        {
            layoutDeImportacao.CamposDoLayoutDfe.ForEach(c => c.LayoutId = layoutDeImportacao.Id);
            layoutDeImportacao.TagsDoLayoutDfe.ForEach(c => c.LayoutId = layoutDeImportacao.Id);
            layoutDeImportacao.MunicipiosDoLayoutDfe.ForEach(c => c.LayoutId = layoutDeImportacao.Id);
            layoutDeImportacao.CamposDeUsuarioDoLayoutDfe.ForEach(c => c.LayoutId = layoutDeImportacao.Id);

            DBInvOne.Save(layoutDeImportacao.CamposDoLayoutDfe);
            DBInvOne.Save(layoutDeImportacao.TagsDoLayoutDfe);
            DBInvOne.Save(layoutDeImportacao.MunicipiosDoLayoutDfe);
            DBInvOne.Save(layoutDeImportacao.CamposDeUsuarioDoLayoutDfe);
        }

        public void RemoverLayout(LayoutDeImportacaoDfe layoutDeImportacao)
        {
            using (var trans = TransManager.GetTrans())
            {
                // The parent is flagged first, but its children are saved as removed before the
                // parent's own Save runs.
                layoutDeImportacao.StateRecord = eState.Removed;
                RemoverLinhasLinhas(layoutDeImportacao);
                DBInvOne.Save(layoutDeImportacao);

                trans.Complete();
            }
        }

        private void RemoverLinhasLinhas(LayoutDeImportacaoDfe layoutDeImportacao)
        {
            layoutDeImportacao.CamposDoLayoutDfe.ForEach(c => c.StateRecord = eState.Removed);
            layoutDeImportacao.TagsDoLayoutDfe.ForEach(c => c.StateRecord = eState.Removed);
            layoutDeImportacao.MunicipiosDoLayoutDfe.ForEach(c => c.StateRecord = eState.Removed);
            layoutDeImportacao.CamposDeUsuarioDoLayoutDfe.ForEach(c => c.StateRecord = eState.Removed);

            DBInvOne.Save(layoutDeImportacao.CamposDoLayoutDfe);
            DBInvOne.Save(layoutDeImportacao.TagsDoLayoutDfe);
            DBInvOne.Save(layoutDeImportacao.MunicipiosDoLayoutDfe);
            DBInvOne.Save(layoutDeImportacao.CamposDeUsuarioDoLayoutDfe);
        }

        /// <summary>
        /// Examples: ObterLayouts() returns active layouts of any code; ObterLayouts("A1") returns
        /// active layouts with code A1; ObterLayouts("A1", true) returns every layout with code A1;
        /// ObterLayouts("", true) returns all layouts.
        /// </summary>
        public List<LayoutDeImportacaoDfe> ObterLayouts( string codigoLayout = "", bool inativo = false)
        {
            LayoutDeImportacaoDfe item = DBInvOne.CreateObject<LayoutDeImportacaoDfe>();
            TableQuery qry = new TableQuery(item, false);

            if (!string.IsNullOrEmpty(codigoLayout))
            {
                qry.Where.Add(new QueryParam(item.Collumns[LayoutDeImportacaoDfe.FieldsName.CodigoLayout], codigoLayout));
            }

            if (!inativo)
            {
                // Here inativo is always false, so the filter keeps only layouts whose Inativo is
                // false.
                qry.Where.Add(new QueryParam(item.Collumns[LayoutDeImportacaoDfe.FieldsName.Inativo], inativo));
            }

            return item.FillCollection<LayoutDeImportacaoDfe>(qry, null).ToList();
        }

        public List<LayoutDeImportacaoCampoDeUsuario> ObterCamposDeUsuarios(string codigoLayout = "", bool inativo = false)
        {
            // Only the first match is used; with no match, a newly created layout takes its place
            // and the Id check below decides.
            var layout = ObterLayouts(codigoLayout, inativo).FirstOrDefault() ?? DBInvOne.CreateObject<LayoutDeImportacaoDfe>();

            if (layout.Id <= 0)
                return new List<LayoutDeImportacaoCampoDeUsuario>();

            // GetByKey loads the layout by its key before CamposDeUsuarioDoLayoutDfe is read from
            // it.
            layout.GetByKey();

            return layout.CamposDeUsuarioDoLayoutDfe;
        }

        /// <summary>
        /// One log service instance is created per ServicoDoLayoutDeImportacaoInfra, and
        /// SalvarLayout uses it to prepare and save the log.
        /// </summary>
        private readonly ServicoDeLogDoLayoutDfe _servicoIntegracaoLog = new ServicoDeLogDoLayoutDfe();
    }
}
