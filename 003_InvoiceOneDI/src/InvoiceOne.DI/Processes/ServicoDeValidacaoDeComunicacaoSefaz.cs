/*
 * Enforces a per-company cap on how many times each kind of SEFAZ exchange may be tried for an
 * invoice process or a correction-letter event. The two public entry points look the record up by
 * key and fall back to a limit of 10 when the company setting is zero or negative. They then
 * dispatch on InteracaoSefazEnum to a private check that owns one counter field. Each check either
 * increments its counter, persists the record and returns true, or marks the record ErrorInternal,
 * persists it, writes a history entry and returns false.
 */
using InvoiceOne.DI.Settings;
using System;

namespace InvoiceOne.DI.Processes
{
    public class ServicoDeValidacaoDeComunicacaoSefaz
    {
        /// <summary>
        /// Writes batch history for the Process checks only; event records write their own history
        /// through the private AddHistoricBy at the end of the class.
        /// </summary>
        private readonly ProcessService _processService = new ProcessService();

        /// <summary>
        /// Keeps the ProcessService created by the field initializer.
        /// </summary>
        public ServicoDeValidacaoDeComunicacaoSefaz()
        {
        }

        /// <summary>
        /// Replaces the default ProcessService with the given instance, so history for Process
        /// records goes through the caller's service.
        /// </summary>
        public ServicoDeValidacaoDeComunicacaoSefaz(ProcessService processService, TaxOne.Tipos.Log.ILog log)
        {
            _processService = processService;
        }

        /// <summary>
        /// Entry point for correction-letter events; it returns true while the matching event
        /// counter is within the limit, and consumes one attempt as a side effect.
        /// </summary>
        public bool DentroDoLimiteDeTentativasDeComunicacaoCc(Events.EventProcessNfe process, SettingCompany setting, InteracaoSefazEnum interacaoSefazEnum, int qnt = 0)
        {
            // The record is looked up by key before any counter is read or written.
            process.GetByKey();
            // The default is written into the SettingCompany object that was passed in, so the
            // caller and any later check that reuses it also see 10.
            if (setting.InteracaoSefaz <= 0)
                setting.InteracaoSefaz = 10; // A variável InteracaoSefaz fica no banco com valor 0, para os clientes que não atualizaram, ou que o valor informado é 0. esse código corrige esse problema.
            // The first case checks the event's send counter and the second its return (consulta)
            // counter, both stored on the event record rather than on a Process.
            switch (interacaoSefazEnum)
            {
                case InteracaoSefazEnum.CartaDeCorrecao:
                    return ValidarTEnvEventoAuto(process, setting.InteracaoSefaz);
                case InteracaoSefazEnum.RetornoCartaDeCorrecao:
                    return ValidarTRetEventoAuto(process, setting.InteracaoSefaz);

                // Any value not listed above throws here, including values such as Autorizacao
                // that only the Process entry point routes.
                default:
                    throw new Exception("Não informado o tipo de cominicacão com a SEFAZ.");
            }
        }
        /// <summary>
        /// Entry point for Process records, covering authorization, cancellation, correction letter
        /// and inutilization, each split into a send step and a return step with its own counter;
        /// every call that returns true has used up one attempt.
        /// </summary>
        public bool DentroDoLimiteDeTentativasDeComunicacao(Process process, SettingCompany setting, InteracaoSefazEnum interacaoSefazEnum)
        {
            process.GetByKey();
            if (setting.InteracaoSefaz <= 0)
                setting.InteracaoSefaz = 10; // A variável InteracaoSefaz fica no banco com valor 0, para os clientes que não atualizaram, ou que o valor informado é 0. esse código corrige esse problema.
            // The limit passed to each check is the possibly defaulted setting value, not the
            // stored one.
            switch (interacaoSefazEnum)
            {
                case InteracaoSefazEnum.Autorizacao:
                    return ValidarTEnvAuto(process, setting.InteracaoSefaz);
                case InteracaoSefazEnum.RetornoAutorizacao:
                    return ValidarTRetAuto(process, setting.InteracaoSefaz);
                case InteracaoSefazEnum.Cancelamento:
                    return ValidarTEnvCancel(process, setting.InteracaoSefaz);
                case InteracaoSefazEnum.RetornoCancelamento:
                    return ValidarTRetCancel(process, setting.InteracaoSefaz);
                case InteracaoSefazEnum.CartaDeCorrecao:
                    return ValidarTEnvCCorrecao(process, setting.InteracaoSefaz);
                case InteracaoSefazEnum.RetornoCartaDeCorrecao:
                    return ValidarTRetCCorrecao(process, setting.InteracaoSefaz);
                case InteracaoSefazEnum.Inutilizacao:
                    return ValidarTEnvInut(process, setting.InteracaoSefaz);
                case InteracaoSefazEnum.RetornoInutilizacao:
                    return ValidarTRetInut(process, setting.InteracaoSefaz);

                default:
                    throw new Exception("Não informado o tipo de cominicacão com a SEFAZ.");
            }
        }

        /// <summary>
        /// Counters compare with &lt;=, so a counter starting at 0 with a limit of 10 passes for
        /// values 0 through 10: eleven calls return true and leave it at 11, and the twelfth call
        /// fails.
        /// </summary>
        private bool ValidarTEnvAuto(Process process, int interacaoSefaz)
        {
            if (process.TEnvAuto <= interacaoSefaz)
            {
                process.TEnvAuto = process.TEnvAuto + 1;
                process.Update();
                return true;
            }
            else
            {
                // The counter is not incremented on failure, so while the limit stays the same
                // every later call also fails and writes another history entry.
                process.StatusIdEnum = ProcessStatusEnum.ErrorInternal;
                process.Update();
                // The history entry is attached to the batch through BatchId, names the document
                // by KeyNfe and requests no e-mail.
                _processService.AddHistoricBy(process.BatchId, $"Documento [{process.KeyNfe}] atingiu o limite máximo de {interacaoSefaz} tentativas de pedido de autorização na SEFAZ.", ProcessStatusEnum.ErrorInternal, EnvioDeEmailStatusEnum.Nenhum);
                return false;
            }
        }
        /// <summary>
        /// Same rule as ValidarTEnvAuto, applied to the authorization return counter TRetAuto.
        /// </summary>
        private bool ValidarTRetAuto(Process process, int interacaoSefaz)
        {
            if (process.TRetAuto <= interacaoSefaz)
            {
                process.TRetAuto = process.TRetAuto + 1;
                process.Update();
                return true;
            }
            else
            {
                process.StatusIdEnum = ProcessStatusEnum.ErrorInternal;
                process.Update();
                _processService.AddHistoricBy(process.BatchId, $"Documento [{process.KeyNfe}] atingiu o limite máximo de {interacaoSefaz} tentativas de pedido de consulta na SEFAZ.", ProcessStatusEnum.ErrorInternal, EnvioDeEmailStatusEnum.Nenhum);
                return false;
            }
        }
        /// <summary>
        /// Event counterpart of ValidarTEnvCCorrecao: it uses the event's own TEnvCCorrecao, sets
        /// StatusEnum instead of StatusIdEnum and logs through the local AddHistoricBy rather than
        /// ProcessService.
        /// </summary>
        private bool ValidarTEnvEventoAuto(Events.EventProcessNfe process, int interacaoSefaz)
        {
            if (process.TEnvCCorrecao <= interacaoSefaz)
            {
                process.TEnvCCorrecao = process.TEnvCCorrecao + 1;
                process.Update();
                return true;
            }
            else
            {
                process.StatusEnum = ProcessStatusEnum.ErrorInternal;
                process.Update();
                // The message brackets the event's BatchId where the Process versions put KeyNfe.
                AddHistoricBy(process, $"Documento [{process.BatchId}] atingiu o limite máximo de {interacaoSefaz} tentativas de pedido de autorização na SEFAZ.", ProcessStatusEnum.ErrorInternal);
                return false;
            }
        }
        /// <summary>
        /// Same pattern for the event's return counter TRetCCorrecao.
        /// </summary>
        private bool ValidarTRetEventoAuto(Events.EventProcessNfe process, int interacaoSefaz)
        {
            if (process.TRetCCorrecao <= interacaoSefaz)
            {
                process.TRetCCorrecao = process.TRetCCorrecao + 1;
                process.Update();
                return true;
            }
            else
            {
                process.StatusEnum = ProcessStatusEnum.ErrorInternal;
                process.Update();
                AddHistoricBy(process, $"Documento [{process.BatchId}] atingiu o limite máximo de {interacaoSefaz} tentativas de pedido de consulta na SEFAZ.", ProcessStatusEnum.ErrorInternal);
                return false;
            }
        }

        /// <summary>
        /// Counts cancellation send attempts in TEnvCancel; the failure path matches
        /// ValidarTEnvAuto apart from the message.
        /// </summary>
        private bool ValidarTEnvCancel(Process process, int interacaoSefaz)
        {
            if (process.TEnvCancel <= interacaoSefaz)
            {
                process.TEnvCancel = process.TEnvCancel + 1;
                process.Update();
                return true;
            }
            else
            {
                process.StatusIdEnum = ProcessStatusEnum.ErrorInternal;
                process.Update();
                _processService.AddHistoricBy(process.BatchId, $"Documento [{process.KeyNfe}] atingiu o limite máximo de {interacaoSefaz} tentativas de pedido de cancelamento na SEFAZ.", ProcessStatusEnum.ErrorInternal, EnvioDeEmailStatusEnum.Nenhum);
                return false;
            }
        }
        /// <summary>
        /// Counts cancellation return queries in TRetCancel.
        /// </summary>
        private bool ValidarTRetCancel(Process process, int interacaoSefaz)
        {
            if (process.TRetCancel <= interacaoSefaz)
            {
                process.TRetCancel = process.TRetCancel + 1;
                process.Update();
                return true;
            }
            else
            {
                process.StatusIdEnum = ProcessStatusEnum.ErrorInternal;
                process.Update();
                _processService.AddHistoricBy(process.BatchId, $"Documento [{process.KeyNfe}] atingiu o limite máximo de {interacaoSefaz} tentativas de pedido de retorno de cancelamento na SEFAZ.", ProcessStatusEnum.ErrorInternal, EnvioDeEmailStatusEnum.Nenhum);
                return false;
            }
        }

        /// <summary>
        /// Process-level correction-letter send counter, kept apart from the event record's field
        /// of the same name that ValidarTEnvEventoAuto checks.
        /// </summary>
        private bool ValidarTEnvCCorrecao(Process process, int interacaoSefaz)
        {
            if (process.TEnvCCorrecao <= interacaoSefaz)
            {
                process.TEnvCCorrecao = process.TEnvCCorrecao + 1;
                process.Update();
                return true;
            }
            else
            {
                process.StatusIdEnum = ProcessStatusEnum.ErrorInternal;
                process.Update();
                _processService.AddHistoricBy(process.BatchId, $"Documento [{process.KeyNfe}] atingiu o limite máximo de {interacaoSefaz} tentativas do envio de carta de correção na SEFAZ.", ProcessStatusEnum.ErrorInternal, EnvioDeEmailStatusEnum.Nenhum);
                return false;
            }
        }
        /// <summary>
        /// Process-level correction-letter query counter.
        /// </summary>
        private bool ValidarTRetCCorrecao(Process process, int interacaoSefaz)
        {
            if (process.TRetCCorrecao <= interacaoSefaz)
            {
                process.TRetCCorrecao = process.TRetCCorrecao + 1;
                process.Update();
                return true;
            }
            else
            {
                process.StatusIdEnum = ProcessStatusEnum.ErrorInternal;
                process.Update();
                _processService.AddHistoricBy(process.BatchId, $"Documento [{process.KeyNfe}] atingiu o limite máximo de {interacaoSefaz} tentativas de consulta de carta de correção na SEFAZ.", ProcessStatusEnum.ErrorInternal, EnvioDeEmailStatusEnum.Nenhum);
                return false;
            }
        }

        /// <summary>
        /// Counts inutilization send attempts in TEnvInut.
        /// </summary>
        private bool ValidarTEnvInut(Process process, int interacaoSefaz)
        {
            if (process.TEnvInut <= interacaoSefaz)
            {
                process.TEnvInut = process.TEnvInut + 1;
                process.Update();
                return true;
            }
            else
            {
                process.StatusIdEnum = ProcessStatusEnum.ErrorInternal;
                process.Update();
                _processService.AddHistoricBy(process.BatchId, $"Documento [{process.KeyNfe}] atingiu o limite máximo de {interacaoSefaz} tentativas de pedido de inutilização na SEFAZ.", ProcessStatusEnum.ErrorInternal, EnvioDeEmailStatusEnum.Nenhum);
                return false;
            }
        }
        /// <summary>
        /// Counts inutilization query attempts in TRetInut.
        /// </summary>
        private bool ValidarTRetInut(Process process, int interacaoSefaz)
        {
            if (process.TRetInut <= interacaoSefaz)
            {
                process.TRetInut = process.TRetInut + 1;
                process.Update();
                return true;
            }
            else
            {
                process.StatusIdEnum = ProcessStatusEnum.ErrorInternal;
                process.Update();
                _processService.AddHistoricBy(process.BatchId, $"Documento [{process.KeyNfe}] atingiu o limite máximo de {interacaoSefaz} tentativas de consulta de inutilização na SEFAZ.", ProcessStatusEnum.ErrorInternal, EnvioDeEmailStatusEnum.Nenhum);
                return false;
            }
        }

        /// <summary>
        /// Builds and saves one event history row through DBInvOne, linking it to the event by Id
        /// and to its batch by BatchId.
        /// </summary>
        private void AddHistoricBy(Events.EventProcessNfe process, string mensagem, ProcessStatusEnum processStatusEnum)
        {
            var hist = DBInvOne.CreateObject<Events.EventProcessHistNfe>();
            hist.EventId = process.Id;
            hist.BatchId = process.BatchId;
            // The row is stamped with local time, the machine name and the user of the current
            // Nampula connection, so it records where and as whom the limit was hit.
            hist.DateAdd = DateTime.Now;
            hist.Machine = Environment.MachineName;
            hist.UserName = Nampula.DI.Connection.Instance.ConnectionParameter.UserName;
            hist.StatusIdEnum = processStatusEnum;
            hist.Hist = mensagem;
            hist.Add();
        }
    }
}
