/*
 * Imports relevance-indicator settings from an Excel workbook while running on a BackgroundWorker.
 * IniciarImportacao runs three steps in order. First it reads the first named sheet into
 * SettingRelevanceIndicator objects. Then it drops rows that match settings already stored for the
 * entity, and finally it adds each remaining one. Progress and errors go out through the worker's
 * ReportProgress as StatusDoProgressoDeEnvio objects. Cancellation is checked between steps and
 * per row, and it returns early, leaving rows that were already added in place.
 */
using Nampula.UI;

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Threading;

using TaxOne.DI.Entidades;
using TaxOne.Tipos;
using InvoiceOne.DI.Settings;
using InvoiceOne.DI;
using InvoiceOne.UI.Services;
using TaxOne.DI.Excel;

namespace InvoiceOne.UI.Settings.Excel
{
    public class ControleDeImportacaoExel
    {

        /// <summary>
        /// This is the only shared state; each step reports through it and polls its
        /// CancellationPending flag.
        /// </summary>
        private readonly BackgroundWorker _controleDeImportacaoExel;

        public ControleDeImportacaoExel(BackgroundWorker controleDeImportacaoExel)
        {
            _controleDeImportacaoExel = controleDeImportacaoExel;
        }

        public void IniciarImportacao(DadosDeImportacao dadosDeImportacao)
        {
            // totalDeLotes matches the three steps, and process holds the current step, from 1 to
            // 3.
            var totalDeLotes = 3;
            var process = 1;
            AnuncieProgressso("... Iniciando processo ...", process, totalDeLotes);

            // If cancellation is requested before the file is read, the method returns without
            // reporting anything further.
            if (_controleDeImportacaoExel.CancellationPending) return;

            AnuncieProgressso($"[{process}] Realizando a leitura do arquivo Excel ...", process, totalDeLotes);
            try
            {
                var configuracoes = ObterArquivoDoExcel(dadosDeImportacao.Entidade, dadosDeImportacao.Diretorio);

                process++;
                AnuncieProgressso($"[{process}] Validando duplicidade de configuração ...", process, totalDeLotes);
                var novasConfiguracoes = ValidarInformacoes(configuracoes, dadosDeImportacao.Entidade.ID);

                // ValidarInformacoes returns a partial list when cancelled, so this check keeps
                // that partial list from being inserted.
                if (_controleDeImportacaoExel.CancellationPending) return;
                process++;

                AnuncieProgressso($"[{process}] Inserindo novas configurações ...", process, totalDeLotes);
                InserirConfiguracoes(novasConfiguracoes);

                process++;
            }
            catch (Exception e)
            {
                // process identifies the step that failed; for example, it is 2 when the duplicate
                // lookup throws.
                AnunceProgressso(e, process, totalDeLotes);
                // Pauses the worker thread for three seconds after an error before returning.
                Thread.Sleep(3000);
            }
        }

        /// <summary>
        /// Inserts the rows one at a time. Rows added before cancellation or before an exception
        /// from Add stay stored, and the exception propagates to IniciarImportacao.
        /// </summary>
        private void InserirConfiguracoes(List<SettingRelevanceIndicator> novasConfiguracoes)
        {
            var inseridoNoLote = 1;
            foreach (var configuracao in novasConfiguracoes)
            {
                // The row index is sent as both the progress value and the batch, for example row
                // 5 of 20.
                AnuncieProgressso($"[{inseridoNoLote}] Inserindo novas configurações ...", inseridoNoLote, novasConfiguracoes.Count);

                if (_controleDeImportacaoExel.CancellationPending) return;

                configuracao.Add();
                inseridoNoLote++;
            }
        }


        /// <summary>
        /// Takes the first DataTable whose TableName is not null. CompanyId comes from the entity,
        /// not from the sheet. Every other property is read by its FieldsDescription column name,
        /// so a sheet missing one of those columns makes the DataRow indexer throw.
        /// </summary>
        public List<SettingRelevanceIndicator> ObterArquivoDoExcel(Entidade entidade, string diretorio)
        {
            var tabela = new ImportadorDeExcel()
                .LeituraDeArquivoExcel(diretorio, false)
                .Where(c => c.TableName != null)
                .FirstOrDefault()
                .AsEnumerable();

            var configuracoes = tabela.Select(linha => new SettingRelevanceIndicator
            {
                CompanyId = entidade.ID,
                ItemCode = linha[SettingRelevanceIndicator.FieldsDescription.ItemCode].To<string>(),
                ItemName = linha[SettingRelevanceIndicator.FieldsDescription.ItemName].To<string>(),
                EscalaRelevante = linha[SettingRelevanceIndicator.FieldsDescription.EscalaRelevante].To<int>(),
                CardCode = linha[SettingRelevanceIndicator.FieldsDescription.CardCode].To<string>(),
                CnpjFabricante = linha[SettingRelevanceIndicator.FieldsDescription.CnpjFabricante].To<string>(),
                BeneficiarioFiscalCode = linha[SettingRelevanceIndicator.FieldsDescription.BeneficiarioFiscalCode].To<string>(),
                Utilizacao = linha[SettingRelevanceIndicator.FieldsDescription.Utilizacao].To<int>(),
                IndCst = linha[SettingRelevanceIndicator.FieldsDescription.IndCst].To<string>(),
                CodigoCfop = linha[SettingRelevanceIndicator.FieldsDescription.CodigoCfop].To<string>(),
                OrderId = linha[SettingRelevanceIndicator.FieldsDescription.OrderId].To<int>(),
                NcmCode = linha[SettingRelevanceIndicator.FieldsDescription.NcmCode].To<string>(),
                CodImposto = linha[SettingRelevanceIndicator.FieldsDescription.CodImposto].To<string>(),
                ProductFont = linha[SettingRelevanceIndicator.FieldsDescription.ProductFont].To<string>()
            }).ToList();

            return configuracoes;
        }


        /// <summary>
        /// Keeps only rows that are not already stored. OrderId, CodImposto and ProductFont are not
        /// compared, so rows that differ only in those still count as duplicates. Rows with OrderId
        /// 0 are numbered after the stored maximum; for example, with stored OrderIds 3 and 7, two
        /// such new rows get 8 and 9. Rows with a nonzero OrderId keep it.
        /// </summary>
        private List<SettingRelevanceIndicator> ValidarInformacoes(List<SettingRelevanceIndicator> configuracoes, int entidadeId)
        {
            var novasConfiguracoes = new List<SettingRelevanceIndicator>();
            var configuracoesCadastradas = ObterConfiguracoes(entidadeId);

            var contemConfiguracoesCadastradas = configuracoesCadastradas.Any();
            // Max would throw on an empty list, so numbering starts at 1 when nothing is stored.
            var order = contemConfiguracoesCadastradas ? configuracoesCadastradas.Max(c => c.OrderId) + 1 : 1;

            var atualInserido = 1;
            var dataBaseName = DBInvOne.Instance.DataBaseName;

            foreach (var configuracao in configuracoes)
            {
                if (_controleDeImportacaoExel.CancellationPending) return novasConfiguracoes;
                AnuncieProgressso($"[{atualInserido}] Validando configurações ...", atualInserido, configuracoes.Count);

                var contem = false;
                if (contemConfiguracoesCadastradas)
                {
                    contem = configuracoesCadastradas.Any(c =>
                                     c.CompanyId == configuracao.CompanyId &&
                                     c.ItemCode == configuracao.ItemCode &&
                                     c.ItemName == configuracao.ItemName &&
                                     c.EscalaRelevante == configuracao.EscalaRelevante &&
                                     c.CardCode == configuracao.CardCode &&
                                     c.CnpjFabricante == configuracao.CnpjFabricante &&
                                     c.BeneficiarioFiscalCode == configuracao.BeneficiarioFiscalCode &&
                                     c.Utilizacao == configuracao.Utilizacao &&
                                     c.IndCst == configuracao.IndCst &&
                                     c.CodigoCfop == configuracao.CodigoCfop &&
                                     c.NcmCode == configuracao.NcmCode);
                }
                atualInserido++;

                if (!contem)
                {
                    if (configuracao.OrderId == 0)
                    {
                        configuracao.OrderId = order;
                        order++;
                    }
                    novasConfiguracoes.Add(configuracao);
                    // Accepted rows join the stored list, so a later identical row in the same
                    // sheet is rejected as a duplicate.
                    configuracoesCadastradas.Add(configuracao);
                    contemConfiguracoesCadastradas = true;
                }

                // This runs for every row, duplicates included; accepted rows are the same objects
                // held in novasConfiguracoes, so they also get the database name.
                if (string.IsNullOrEmpty(configuracao.DBName))
                {
                    configuracao.DBName = dataBaseName;
                }


            }

            return novasConfiguracoes;
        }


        /// <summary>
        /// Loads the settings whose CompanyId equals entidadeId and returns them as a List so
        /// ValidarInformacoes can append to it.
        /// </summary>
        public List<SettingRelevanceIndicator> ObterConfiguracoes(int entidadeId)
        {
            var para = DBInvOne.CreateObject<SettingRelevanceIndicator>();

            var command = new Nampula.DI.TableQuery(para, false);

            command.Where.Add(new Nampula.DI.QueryParam(para.Collumns[SettingRelevanceIndicator.FieldsName.CompanyId], entidadeId));

            var configuracoes = para.FillCollection<SettingRelevanceIndicator>(command, null);


            return configuracoes.ToList();
        }

        private void AnuncieProgressso(string mensagem, int process, int totalDeLotes)
        {
            // The progress value is the raw step or row index, not a percentage scaled to
            // totalDeLotes.
            _controleDeImportacaoExel.ReportProgress(process,
                                  new StatusDoProgressoDeEnvio()
                                  {
                                      LoteCorrente = process,
                                      IndiceDoLoteCorrente = process,
                                      Mensagem = mensagem,
                                      TotalDeLotes = totalDeLotes
                                  });
        }

        /// <summary>
        /// Reports the same way as AnuncieProgressso but carries the exception, then also shows it
        /// on the status bar.
        /// </summary>
        private void AnunceProgressso(Exception exception, int process, int totalDeLotes)
        {
            _controleDeImportacaoExel.ReportProgress(process,
                                  new StatusDoProgressoDeEnvio()
                                  {
                                      LoteCorrente = process,
                                      IndiceDoLoteCorrente = process,
                                      Mensagem = exception.Message,
                                      Excecao = exception,
                                      TotalDeLotes = totalDeLotes
                                  });
            ExibirMsgDeErro(exception);
        }

        private void ExibirMsgDeErro(Exception exception)
        {
            // Appends the message two inner levels down; if either inner exception is missing, the
            // text ends with an empty part after "::".
            var msgAux = $"{exception.Message} :: {exception.InnerException?.InnerException?.Message}";
            SetTextOnStatusBar(msgAux);
        }

        private void SetTextOnStatusBar(string mensagem, bool error = true)
        {
            // Messages default to the error type unless error is passed as false.
            var tipoMensagem = error ? BoStatusBarMessageType.smt_Error : BoStatusBarMessageType.smt_Success;
            Nampula.UI.Application.GetInstance().SetTextOnStatusBar(mensagem, BoMessageTime.bmt_Medium, tipoMensagem);
        }
    }
}
