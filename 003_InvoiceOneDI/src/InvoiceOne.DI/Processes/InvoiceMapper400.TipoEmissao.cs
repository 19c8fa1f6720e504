/*
 * Maps a fiscal note's emission type onto the TEnviNFeTpEmis value used in the outgoing NF-e
 * document. It also holds static service and serializer instances for the partial InvoiceMapper400
 * class. GetTipoEmissao reads only one of the note's two emission-type fields, chosen by its NFC-e
 * flag, so the other field has no effect on the result.
 */
using InvoiceOne.DI.Importers.DFe;
using InvoiceOne.DI.Models;
using InvoiceOne.DI.Settings;
using NfeOobj400;
using TaxOne.DI.Entidades;
using TaxOne.Nfe.Sefaz;
using TaxOne.Sefaz;

namespace InvoiceOne.DI.Processes
{
    public partial class InvoiceMapper400 : IInvoiceMapper
    {
        /// <summary>
        /// Static readonly fields are created once per type, so every InvoiceMapper400 instance and
        /// thread uses the same objects.
        /// </summary>
        private static readonly FileService FileService = new FileService();

        private static readonly XmlSerializer<TEnviNFe> enviXmlSerializer = new XmlSerializer<TEnviNFe>();
        private static readonly XmlSerializer<TNfeProc> procSerializer = new XmlSerializer<TNfeProc>();
        private static readonly SettingService _settService = new SettingService();
        private static readonly ServicoDoCertificado _servicoDoCertificado = new ServicoDoCertificado();
        private static readonly InvoiceOne.DI.Importers.NfseWeb.ApiInvent.Assinador _assinador = new InvoiceOne.DI.Importers.NfseWeb.ApiInvent.Assinador();
        private static readonly UrlDoServicos _urlDoServicos = new UrlDoServicos();
        /// <summary>
        /// Protected rather than private, so derived types can use the shared generator.
        /// </summary>
        protected static readonly GeradorDeChaveDeAcesso _geradorDeChaveDeAcesso = new GeradorDeChaveDeAcesso();
        private static readonly FormatacaoDeFusoHorario _formatarDeFusoHorario = new FormatacaoDeFusoHorario();


        /// <summary>
        /// Checks Opcoes.IsNfce first and then switches only on that model's enum. Values the
        /// switch does not list fall back to Item1. For example, an NFC-e with ContigenciaEpec and
        /// an NF-e with ContingenciaDPEC both give Item4.
        /// </summary>
        public TEnviNFeTpEmis GetTipoEmissao(NotaFiscal notaFiscal)
        {
            if (notaFiscal.Opcoes.IsNfce)
            {
                switch (notaFiscal.TipoEmissaoNfce)
                {
                    case EmissionTypeNfceEnum.Normal: return TEnviNFeTpEmis.Item1;
                    case EmissionTypeNfceEnum.ContingenciaFSDA: return TEnviNFeTpEmis.Item5;
                    case EmissionTypeNfceEnum.ContingenciaSVCAN: return TEnviNFeTpEmis.Item6;
                    case EmissionTypeNfceEnum.ContigenciaEpec: return TEnviNFeTpEmis.Item4;
                    // ContingenciaOfflineNFCe (Item9) can only be produced on the NFC-e path.
                    case EmissionTypeNfceEnum.ContingenciaOfflineNFCe: return TEnviNFeTpEmis.Item9;
                    default: return TEnviNFeTpEmis.Item1;
                }
            }
            else
            {
                // Item2 and Item7 (FSIA and SVCRS) are only reachable here, not for NFC-e.
                switch (notaFiscal.TipoEmissaoNfe)
                {
                    case EmissionTypeEnum.Normal: return TEnviNFeTpEmis.Item1;
                    case EmissionTypeEnum.ContingenciaFSIA: return TEnviNFeTpEmis.Item2;
                    case EmissionTypeEnum.ContingenciaDPEC: return TEnviNFeTpEmis.Item4;
                    case EmissionTypeEnum.ContingenciaFSDA: return TEnviNFeTpEmis.Item5;
                    case EmissionTypeEnum.ContingenciaSVCAN: return TEnviNFeTpEmis.Item6;
                    case EmissionTypeEnum.ContingenciaSVCRS: return TEnviNFeTpEmis.Item7;
                    default: return TEnviNFeTpEmis.Item1;
                }
            }
        }


    }
}
