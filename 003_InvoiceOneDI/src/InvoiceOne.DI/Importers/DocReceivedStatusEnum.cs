/*
 * Values 0 to 31 are the stored ids of the seeded rows, so a new status goes after the last number
 * rather than in between.
 */
namespace InvoiceOne.DI.Importers
{
    // Valores da tabela DocReceivedStatus (DocReceivedStatus.cs os semeia nesta ordem).
    public enum DocReceivedStatusEnum
    {
        None = 0,
        Received = 1,
        DataNotFound = 2,
        DataFound = 3,
        Imported = 4,
        Error = 5,
        DraftImported = 6,
        PendingManifest = 7,
        Canceled = 8,
        /// <summary>
        /// From here each manifest kind has its own Linked and Reject member. The Tomador kinds
        /// repeat the same pairing from 25 to 30.
        /// </summary>
        LinkedManifestCiencia = 9,
        RejectManifestCiencia = 10,
        DocFoundSefaz = 11,
        DocNotFoundSefaz = 12,
        LinkedManifestConfirmacao = 13,
        RejectManifestConfirmacao = 14,
        LinkedManifestDesconhecimento = 15,
        RejectManifestDesconhecimento = 16,
        LinkedManifestOpNaoRealizada = 17,
        RejectManifestOpNaoRealizada = 18,
        DocReceivedApi = 19,
        Disagreement = 20,
        RejectDisagreement = 21,
        EventoApresentadoApOsOPrazoPermitido = 22,
        AwaitingProcessManifest = 23,
        AwaitingReturnManifest = 24,
        LinkedManifestRejeicaoTomador = 25,
        RejectManifestRejeicaoTomador = 26,
        LinkedManifestConfirmacaoTomador = 27,
        RejectManifestConfirmacaoTomador = 28,
        LinkedManifestDesconhecimentoTomador = 29,
        RejectManifestDesconhecimentoTomador = 30,
        DisagreementCanceled = 31
    }
}
