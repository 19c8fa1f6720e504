/*
 * Imports fiscal-benefit group settings from an Excel file on a BackgroundWorker in three reported
 * stages. It reads the first named sheet into BeneficioFiscalGrupo objects, drops rows already in
 * the database or repeated in the file, and then adds the rest. Each stage and each row reports
 * progress through the worker and checks CancellationPending, returning early on a cancel request.
 * Any exception from reading, validating or inserting is caught in IniciarImportacao, sent to the
 * worker with the exception attached, and shown as an error on the application status bar before
 * the method returns after a three-second pause.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Threading;
using InvoiceOne.DI;
using InvoiceOne.DI.Settings;
using InvoiceOne.UI.Services;
using Nampula.UI;
using TaxOne.DI.Excel;
using TaxOne.Tipos;

namespace InvoiceOne.UI.Settings.BeneficioFiscal
{
    public class ControleExelDeImportacao
    {
        private readonly BackgroundWorker _controleDeImportacaoExel;

        public ControleExelDeImportacao(BackgroundWorker controleDeImportacaoExel)
        {
            _controleDeImportacaoExel = controleDeImportacaoExel;
        }

        public void IniciarImportacao(string diretorio)
        {
            // This is the total for the top-level stages only; the per-row sub-stages report
            // against their own row counts instead.
            int totalSteps = 3;
            int etapa = 1;
            AnuncieProgressso("... Iniciando processo ...", etapa, totalSteps);

            if (_controleDeImportacaoExel.CancellationPending)
            {
                return;
            }

            AnuncieProgressso($"[{etapa}] Realizando a leitura do arquivo Excel ...", etapa, totalSteps);

            try
            {
                List<BeneficioFiscalGrupo> grupos = ObterArquivoDoExcel(diretorio);
                etapa++;

                AnuncieProgressso($"[{etapa}] Validando duplicidade de configuração ...", etapa, totalSteps);
                List<BeneficioFiscalGrupo> novasConfiguracoes = ValidarInformacoes(grupos);
                
                // A cancel during validation returns only the rows checked so far, and this check
                // keeps that partial list from being inserted.
                if (_controleDeImportacaoExel.CancellationPending)
                {
                    return;
                }

                etapa++;
                AnuncieProgressso($"[{etapa}] Inserindo novas configurações ...", etapa, totalSteps);
                InserirConfiguracoes(novasConfiguracoes);
                etapa++;
            }
            catch (Exception ex)
            {
                AnunceProgressso(ex, etapa, totalSteps);
                Thread.Sleep(3000);
                return;
            }
        }

        private void InserirConfiguracoes(List<BeneficioFiscalGrupo> novasConfiguracoes)
        {
            var etapa = 1;
            var dbNome = DBInvOne.Instance.DataBaseName;
            foreach (var configuracao in novasConfiguracoes)
            {
                AnuncieProgressso($"[{etapa}] Inserindo novas configurações ...", etapa, novasConfiguracoes.Count);

                // A cancel stops before the current row, and any rows already added stay in the
                // database.
                if (_controleDeImportacaoExel.CancellationPending)
                {
                    return;
                }

                // Rows with a null or empty DBName get the current database name before Add; rows
                // that already carry one keep it.
                if (string.IsNullOrEmpty(configuracao.DBName))
                {
                    configuracao.DBName = dbNome;
                }

                configuracao.Add();
                etapa++;
            }
        }

        private List<BeneficioFiscalGrupo> ValidarInformacoes(List<BeneficioFiscalGrupo> configuracoes)
        {
            List<BeneficioFiscalGrupo> listaExcecaoDeConfiguracao = new();
            // All stored groups are loaded once and compared in memory against each imported row.
            var configuracoesBanco = DBInvOne.GetAll<BeneficioFiscalGrupo>();
            int etapa = 1;

            foreach (var configuracao in configuracoes)
            {
                if (_controleDeImportacaoExel.CancellationPending)
                {
                    return listaExcecaoDeConfiguracao;
                }

                AnuncieProgressso($"[{etapa}] Validando configurações ...", etapa, configuracoes.Count);

                // A row is dropped if it matches a stored row or one already accepted from this
                // file, so the first of several matching rows wins. For example, two rows with
                // GrupoItem 10, Cst 40, Uf SP and the same Vigencia but different CodBeneficio
                // keep only the first.
                var ehUmaCongiguracaoRepetida =
                    configuracoesBanco.Any(c => EhAMesmaConfiguracao(c, configuracao)) ||
                    listaExcecaoDeConfiguracao.Any(c => EhAMesmaConfiguracao(c, configuracao));

                etapa++;

                if (!ehUmaCongiguracaoRepetida)
                {
                    listaExcecaoDeConfiguracao.Add(configuracao);
                }
            }

            return listaExcecaoDeConfiguracao;
        }

        /// <summary>
        /// Identity is GrupoItem, Cst, Uf and Vigencia, and CodBeneficio is not compared. Vigencia
        /// is compared as a full DateTime, so any time-of-day difference makes two rows distinct.
        /// </summary>
        private static bool EhAMesmaConfiguracao(BeneficioFiscalGrupo configuracao, BeneficioFiscalGrupo outraConfiguracao)
        {
            return configuracao.GrupoItem == outraConfiguracao.GrupoItem &&
                configuracao.Cst == outraConfiguracao.Cst &&
                configuracao.Uf == outraConfiguracao.Uf &&
                configuracao.Vigencia == outraConfiguracao.Vigencia;
        }

        public List<BeneficioFiscalGrupo> ObterArquivoDoExcel(string diretorio)
        {
            // Takes the first table with a non-null TableName. If none qualifies, FirstOrDefault
            // yields null and AsEnumerable throws ArgumentNullException, which IniciarImportacao
            // catches and reports.
            var configuracoes = new ImportadorDeExcel()
                .LeituraDeArquivoExcel(diretorio)
                .Where(c => c.TableName != null)
                .FirstOrDefault()
                .AsEnumerable()
                .Select(linha => {
                    return new BeneficioFiscalGrupo()
                    {
                        GrupoItem = linha[BeneficioFiscalGrupo.FieldsDescription.GrupoItem].To<int>(),
                        CodBeneficio = linha[BeneficioFiscalGrupo.FieldsDescription.CodBeneficio].To<string>(),
                        Cst = linha[BeneficioFiscalGrupo.FieldsDescription.Cst].To<string>(),
                        Uf = linha[BeneficioFiscalGrupo.FieldsDescription.Uf].To<string>(),
                        Vigencia = linha[BeneficioFiscalGrupo.FieldsDescription.Vigencia].To<DateTime>()
                    };
                })
                .ToList();

            return configuracoes;
        }

        private void AnuncieProgressso(string mensagem, int process, int totalDeLotes)
        {
            // Both batch fields receive the step number, so the progress view shows the current
            // stage or row as the current lot.
            _controleDeImportacaoExel.ReportProgress(process, new StatusDoProgressoDeEnvio()
            {
                LoteCorrente = process,
                IndiceDoLoteCorrente = process,
                Mensagem = mensagem,
                TotalDeLotes = totalDeLotes
            });
        }

        /// <summary>
        /// Error variant: it attaches the exception to the progress status and then also writes the
        /// error to the status bar.
        /// </summary>
        private void AnunceProgressso(Exception exception, int process, int totalDeLotes)
        {
            _controleDeImportacaoExel.ReportProgress(process, new StatusDoProgressoDeEnvio()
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
            // Appends the message from two inner levels down. When either level is missing, the
            // suffix is empty, giving for example "Timeout :: ".
            var msg = exception.Message + " :: " + exception.InnerException?.InnerException?.Message;
            SetTextOnStatusBar(msg, true);
        }

        private void SetTextOnStatusBar(string mensagem, bool error)
        {
            // Only the error and success types are used, and every call in this class passes error
            // as true.
            var eMessageType = error ? BoStatusBarMessageType.smt_Error : BoStatusBarMessageType.smt_Success;
            Application.GetInstance()
                .SetTextOnStatusBar(mensagem, BoMessageTime.bmt_Medium, eMessageType);
        }
    }
}
