using System;
using Nampula.DI;
using InvoiceOne.DI.Processes;
using InvoiceOne.DI.Settings;

namespace InvoiceOne.DI.Arquivos
{
    /// <summary>
    /// Resolve a data de autorização (dhRecbto) da NF-e a partir do
    /// Process vinculado no banco local.
    /// </summary>
    public static class DataDeAutorizacaoDaNota
    {
        /// <summary>
        /// Retorna a data de autorização da NF-e identificada pelo ProcessOriginId.
        ///
        /// Regra:
        /// - Se a feature de subpastas por período estiver desligada, retorna DateTime.MinValue.
        /// - Se o processo existir e tiver DataDeAutorizacao, usa esse valor.
        /// - Se o processo não existir ou a consulta falhar, retorna DateTime.MinValue
        ///   e o chamador decide o que usar.
        /// </summary>
        /// <param name="processBatchId">ProcessOriginId da OINV (0 quando a nota ainda não foi transmitida).</param>
        /// <param name="settingCompany">Config da empresa; null é aceito (retorna DateTime.MinValue).</param>
        /// <returns>Data de autorização ou DateTime.MinValue quando não aplicável.</returns>
        public static DateTime ObterPor(long processBatchId, SettingCompany settingCompany)
        {
            if (settingCompany == null || !settingCompany.CriarSubpastasPorPeriodo)
            {
                // Mantém comportamento legado quando a feature está desligada:
                // o chamador decide o que usar (ex.: data de validação SAP).
                return DateTime.MinValue;
            }

            try
            {
                var process = DBInvOne.GetByKey<Process>(processBatchId, "Processo da NF-e");
                return process?.DataDeAutorizacao ?? DateTime.MinValue;
            }
            catch (Exception)
            {
                return DateTime.MinValue;
            }
        }
    }
}
