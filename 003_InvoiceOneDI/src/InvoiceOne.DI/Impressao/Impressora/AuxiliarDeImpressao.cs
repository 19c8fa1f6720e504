/*
 * Builds print-queue entries for DANFE PDF files and picks the printer for each one.
 * ObterDanfeParaImpressao loads the company's printer rows and reads the invoice's series and
 * document model. PreencherDadosImpressora then copies the first row that matches, through
 * ObterConfigImpressaoPorPreenchimento, onto the entry. ImpressoraGlobal is shared state: it is
 * the fallback when no company row matches, and the only source when the company has no rows. The
 * class also saves printer rows, records print status and history for a process, and resolves and
 * checks DANFE file paths.
 */
using InvoiceOne.DI.Processes;
using InvoiceOne.DI.Settings;
using InvoiceOne.Service.Servicos.Impressao;
using Nampula.DI;
using SAPbobsCOM;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using TaxOne.Tipos;
using TaxOne.Tipos.Log;

namespace InvoiceOne.DI.Impressao.Impressora
{
    /// <summary>
    /// Classe auxiliar para funcionalidades de impressão de DANFE
    /// Reutilizável entre processos, interface gráfica e serviços
    /// </summary>
    public class AuxiliarDeImpressao
    {
        /// <summary>
        /// Configuração de impressora global
        /// </summary>
        public ConfiguracaoDeImpressao ImpressoraGlobal { get; set; } = new ConfiguracaoDeImpressao();

        /// <summary>
        /// Resolves per-company settings, which give the DANFE folder and file path.
        /// </summary>
        private readonly SettingService _settingService = new SettingService();
        private readonly ILog _log = LogFactory.GetLog<AuxiliarDeImpressao>();

        /// <summary>
        /// Construtor padrão
        /// </summary>
        public AuxiliarDeImpressao()
        {
        }

        /// <summary>
        /// Construtor com impressora desejada
        /// </summary>
        public AuxiliarDeImpressao(ConfiguracaoDeImpressao config)
        {
            // A null value here is treated as having no printer name by the check in
            // ObterDanfeParaImpressao.
            ImpressoraGlobal = config;
        }

        /// <summary>
        /// Obtém uma DANFE para adicionar na fila de impressão
        /// </summary>
        /// <param name="processo">Processo da NF-e</param>
        /// <param name="caminhoArquivo">Caminho do PDF</param>
        /// <returns>Danfe configurado</returns>
        public DanfeParaImpressao ObterDanfeParaImpressao(Processes.Process processo, string caminhoArquivo, out bool configuracaoExiste)
        {
            // Starts as true and becomes false only when the company has no rows and the global
            // printer has no name.
            configuracaoExiste = true;

            List<ConfiguracaoDeImpressao> configuracaoEmpresa = ObterConfiguracaoPorCompania(processo.CompanyId);
            // Having no company rows is not enough to give up: a named global printer still lets
            // the entry be built.
            if (configuracaoEmpresa.ListNulaOuVazia())
            {
                if (string.IsNullOrEmpty(ImpressoraGlobal?.NomeImpressora))
                {
                    configuracaoExiste = false;
                    // Returns an empty entry, so callers must check the out flag before queueing
                    // it.
                    return new DanfeParaImpressao();
                }
            }

            NotaFiscalMapper mapper = new NotaFiscalMapper(processo);

            // Series and document model come from the mapped invoice and drive printer selection
            // further down.
            Models.NotaFiscal notaFiscal = mapper.ObterChaveDaNotaFiscal(false);

            DanfeParaImpressao danfe = new DanfeParaImpressao()
            {
                BatchId = processo.BatchId,
                CompanyId = processo.CompanyId,
                CaminhoArquivo = caminhoArquivo,
                Processo = processo,
                DataEnfileiramento = DateTime.Now,
                Serie = notaFiscal.Serie,
                ModeloDocumento = notaFiscal.ModeloFiscal.To<int>()
            };

            // Copies the printer fields from the first matching company row, or from
            // ImpressoraGlobal when no row matches.
            PreencherDadosImpressora(danfe, configuracaoEmpresa);

            return danfe;
        }

        /// <summary>
        /// Obtém a lista de configurações de uma empresa
        /// </summary>
        /// <param name="companyId">id da empresa</param>
        /// <returns>Lista de configurações encontradas</returns>
        public List<ConfiguracaoDeImpressao> ObterConfiguracaoPorCompania(int companyId)
        {
            ConfiguracaoDeImpressao configuracao = DBInvOne.CreateObject<ConfiguracaoDeImpressao>();
            TableQuery query = new TableQuery(configuracao, true, "T1");
            // Filters the printer rows to the given company; an empty list means the company has
            // no specific printer rows.
            query.Where.Add(new QueryParam(configuracao.Collumns[ConfiguracaoDeImpressao.FieldsName.IdCompania], companyId));

            return configuracao.FillCollection<ConfiguracaoDeImpressao>(query, null);
        }

        /// <summary>
        /// Salva a configuração de impressora da empresa
        /// </summary>
        public void SalvarConfiguracoes(List<ConfiguracaoDeImpressao> configImpressao)
        {
            // A null or empty list is rejected before anything is written.
            if (configImpressao.ListNulaOuVazia())
            {
                throw new ArgumentException("Lista de configurações inválida", nameof(configImpressao));
            }

            // One object is reused for every insert: its fields are overwritten and StateRecord is
            // reset to New before each Add, so each new item becomes its own row.
            ConfiguracaoDeImpressao config = DBInvOne.CreateObject<ConfiguracaoDeImpressao>();

            foreach (ConfiguracaoDeImpressao configuracao in configImpressao)
            {
                // A default Id marks a row not yet saved, so it is inserted; rows with an Id are
                // updated in place.
                if (configuracao.Id.IsDefault())
                {
                    config.IdCompania = configuracao.IdCompania;
                    config.NomeImpressora = configuracao.NomeImpressora;
                    config.QuantidadePagina = configuracao.QuantidadePagina;
                    config.ModeloDocumento = configuracao.ModeloDocumento;
                    config.Serie = configuracao.Serie;
                    config.Agrupar = configuracao.Agrupar;
                    config.ImpressoraPdf = configuracao.ImpressoraPdf;
                    config.CaminhoImpressoraPdf = configuracao.CaminhoImpressoraPdf;
                    config.Prioridade = configuracao.Prioridade;
                    config.StateRecord = eState.New;
                    config.Add();
                }
                else
                {
                    configuracao.Update();
                }

            }
        }

        /// <summary>
        /// Atualiza o status de impressão do processo
        /// </summary>
        public void AtualizarStatusProcesso(long batchId, StatusImpressaoEnum novoStatus, string mensagem)
        {
            Processes.Process processo = DBInvOne.GetByKey<Processes.Process>(batchId, null);

            try
            {
                // The enum is stored as its int value on the process.
                processo.StatusImpressao = (int)novoStatus;
                processo.Update();

                // History is written only after the status update succeeds; a failure in either
                // step is logged and not rethrown.
                CriarHistoricoDoProcesso(processo.BatchId, novoStatus, mensagem, processo.KeyNfe);
            }
            catch (Exception ex)
            {
                _log.Error($"Erro ao atualizar status do processo BatchId {processo.BatchId}", ex);
            }
        }

        /// <summary>
        /// Cria histórico para o processo
        /// </summary>
        public void CriarHistoricoDoProcesso(long batchId, StatusImpressaoEnum status, string mensagem, string chaveDaNfe = "")
        {
            try
            {
                // Every history row is tagged with the Impressao process status plus the specific
                // print status, the machine name and the connected user.
                ProcessHist history = DBInvOne.CreateObject<Processes.ProcessHist>();
                history.BatchId = batchId;
                history.Hist = mensagem;
                history.DateAdd = DateTime.Now;
                history.StatusIdEnum = ProcessStatusEnum.Impressao;
                history.StatusImpressaoEnum = status;
                history.Machine = System.Environment.MachineName;
                history.UserName = Nampula.DI.Connection.Instance.ConnectionParameter.UserName;

                // The key is set only when one is given; otherwise the history keeps its default.
                if (!string.IsNullOrEmpty(chaveDaNfe))
                {
                    history.KeyNfe = chaveDaNfe;
                }

                // Failures are logged and swallowed, so a history error never reaches
                // AtualizarStatusProcesso's caller.
                history.Add();
            }
            catch (Exception ex)
            {
                _log.Error($"Erro ao criar histórico para processo BatchId {batchId}", ex);
            }
        }

        /// <summary>
        /// Obtém o caminho completo do arquivo PDF do DANFE
        /// </summary>
        public string ObterCaminhoDoDanfe(Processes.Process processo)
        {
            SettingCompany company = _settingService.GetSettingByCompanyId(processo.CompanyId);

            // A company without settings yields a null path, not an exception.
            if (company == null)
            {
                return null;
            }

            // The file name is the NF-e key plus ".pdf", resolved together with the authorization
            // date by the company settings.
            return company.ObterCaminhoDoDanfe(processo.KeyNfe + ".pdf", processo.DataDeAutorizacao, false);
        }

        /// <summary>
        /// Valida se o arquivo DANFE existe
        /// </summary>
        public bool ArquivoExiste(string caminhoArquivo)
        {
            // A null or empty path returns false without touching the file system.
            return !string.IsNullOrEmpty(caminhoArquivo) && File.Exists(caminhoArquivo);
        }

        /// <summary>
        /// Valida se o arquivo DANFE existe, retorna erro se não existir
        /// </summary>
        public void ValidarExistenciaArquivo(string caminhoArquivo)
        {
            // Unlike ArquivoExiste, this signals a missing file by throwing.
            if (!File.Exists(caminhoArquivo))
            {
                throw new FileNotFoundException($"Arquivo não encontrado: {caminhoArquivo}");
            }
        }

        /// <summary>
        /// Obtém o diretório de documentos de uma empresa
        /// </summary>
        public string ObterDiretorioDocumentos(int companyId)
        {
            SettingCompany company = _settingService.GetSettingByCompanyId(companyId);

            // Returns null when the company has no settings.
            return company?.PathToDanfe;
        }

        /// <summary>
        /// Any exception is logged, and the entry keeps whatever printer fields were set before the
        /// failure.
        /// </summary>
        public void PreencherDadosImpressora(DanfeParaImpressao danfe, List<ConfiguracaoDeImpressao> configuracoes)
        {
            try
            {
                ObterConfiguracaoPorCompania(danfe.CompanyId);

                // Picks the first company row matching the entry's series and model, falling back
                // to ImpressoraGlobal.
                ConfiguracaoDeImpressao configuracoesValidas = ObterConfigImpressaoPorPreenchimento(danfe, configuracoes);

                danfe.NomeImpressora = configuracoesValidas.NomeImpressora;
                // The page quantity is narrowed to short to fill the copies field.
                danfe.Copias = (short)configuracoesValidas.QuantidadePagina;
                danfe.Agrupar = configuracoesValidas.Agrupar;
                danfe.Prioridade = configuracoesValidas.PrioridadeEnum;
                danfe.ImpressoraPdf = configuracoesValidas.ImpressoraPdf;
                danfe.CaminhoImpressoraPdf = configuracoesValidas.CaminhoImpressoraPdf;
                danfe.Prioridade = configuracoesValidas.PrioridadeEnum;
            }
            catch (Exception ex)
            {
                _log.Error($"Erro ao obter nome da impressora para empresa {danfe.CompanyId}", ex);
            }
        }

        /// <summary>
        /// Verifica se o nome da impressora desejada é uma pdf
        /// </summary>
        /// <param name="nomeImpressora"></param>
        /// <returns>
        /// True: Caso sejá uma impressora pdf
        /// False: Caso não esteja cadastrada em nossa lista
        /// </returns>
        public bool EhImpressoraPdf(string nomeImpressora)
        {
            // The lookup uses List.Contains with the default exact, case-sensitive string
            // comparison, so a name spelled differently from the list returns false.
            List<string> impressorasPdf = new List<string>
            {
                "Microsoft Print to PDF",
                "Adobe PDF",
                "CutePDF Writer",
                "Bullzip PDF Printer",
                "Foxit PDF Printer",
                "Nitro PDF Printer",
                "Doxillion PDF Printer",
                "PDF Creator",
                "PDF24",
                "PDFill",
                "Universal Document Converter",
                "Win2Pdf"
            };

            return impressorasPdf.Contains(nomeImpressora);
        }

        /// <summary>
        /// Returns the first row in list order whose series and model fit, where a zero series or
        /// zero model acts as a wildcard. For example, given rows {Serie 0, Model 55} and {Serie 1,
        /// Model 0} and an entry with Serie "1" and model 65: the first row is skipped because 55
        /// is not 65, and the second is returned because 1 matches "1" and its model is a wildcard.
        /// A row with both fields zero matches everything, so rows after it are never reached.
        /// </summary>
        public ConfiguracaoDeImpressao ObterConfigImpressaoPorPreenchimento(DanfeParaImpressao danfe, List<ConfiguracaoDeImpressao> configuracaoEmpresa)
        {
            foreach (ConfiguracaoDeImpressao item in configuracaoEmpresa)
            {
                bool PossuiSerie = item.Serie != 0;
                bool PossuiModeloDocumento = item.ModeloDocumento != 0;

                bool serieConfere = false;
                bool modeloDocumentoConfere = false;

                if (PossuiSerie)
                {
                    // The entry's series is a string, so the row's number is converted to text
                    // first; a padded entry series such as "001" would not equal "1".
                    serieConfere = danfe.Serie == item.Serie.To<string>();
                }

                if (PossuiModeloDocumento)
                {
                    modeloDocumentoConfere = danfe.ModeloDocumento == item.ModeloDocumento;
                }


                // A row that sets a series must match it; a row with series zero skips this check.
                if (PossuiSerie && !serieConfere)
                {
                    continue;
                }

                // Likewise, a row that sets a model must match the entry's model.
                if (PossuiModeloDocumento && !modeloDocumentoConfere)
                {
                    continue;
                }

                return item;
            }

            // Reached when the list has no match or is empty, so the global configuration decides
            // the printer.
            return ImpressoraGlobal;
        }
    }
}
