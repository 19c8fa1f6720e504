/*
 * Holds the fixed set of received-document statuses that may take part in the upload pipeline to
 * the Cloud. A single shared instance answers eligibility checks by a linear scan over that set
 * and also exposes the set read-only.
 */
using System.Collections.Generic;

namespace InvoiceOne.DI.Importers.CloudDfe
{
    /// <summary>
    /// Política técnica de status elegíveis para upload DF-e ao Cloud.
    /// </summary>
    public sealed class StatusTecnicoFiscalPolicy : IStatusTecnicoFiscalPolicy
    {
        /// <summary>Instância única imutável — policy stateless.</summary>
        public static readonly StatusTecnicoFiscalPolicy Instance = new StatusTecnicoFiscalPolicy();

        /// <summary>
        /// Ten statuses: two import states, two receipt states, four linked manifest responses,
        /// plus canceled and disagreement. Any status not listed is rejected.
        /// </summary>
        private static readonly DocReceivedStatusEnum[] _statusElegiveis =
        {
            DocReceivedStatusEnum.Imported,
            DocReceivedStatusEnum.DraftImported,
            DocReceivedStatusEnum.DocFoundSefaz,
            DocReceivedStatusEnum.DocReceivedApi,
            DocReceivedStatusEnum.LinkedManifestCiencia,
            DocReceivedStatusEnum.LinkedManifestConfirmacao,
            DocReceivedStatusEnum.LinkedManifestDesconhecimento,
            DocReceivedStatusEnum.LinkedManifestOpNaoRealizada,
            DocReceivedStatusEnum.Canceled,
            DocReceivedStatusEnum.Disagreement,
        };

        /// <summary>
        /// Returns the backing array typed as a read-only list, so both members always agree on the
        /// same set.
        /// </summary>
        public IReadOnlyList<DocReceivedStatusEnum> StatusElegiveisParaPipeline => _statusElegiveis;

        public bool PodeParticiparDoPipeline(DocReceivedStatusEnum status)
        {
            // A plain loop over ten entries, so each check does at most ten comparisons.
            for (int i = 0; i < _statusElegiveis.Length; i++)
                if (_statusElegiveis[i] == status) return true;
            return false;
        }
    }
}
