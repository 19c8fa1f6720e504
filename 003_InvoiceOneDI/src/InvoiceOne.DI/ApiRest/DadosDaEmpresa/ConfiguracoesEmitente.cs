/*
 * Settings record for an issuing entity, holding no logic: print templates with optional custom
 * files for two document kinds, SMTP delivery details, processing and automatic-send flags,
 * decimal-place counts and a default environment number.
 */
namespace InvoiceOne.DI.ApiRest.DadosDaEmpresa
{
    public class ConfiguracoesEmitente
    {
        public string Id { get; set; }

        public string IdDaEntidade { get; set; }

        public string CnpjCpfEntidade { get; set; }

        /// <summary>
        /// Template code for danfe; the byte array below carries the matching custom file, null
        /// unless set.
        /// </summary>
        public short TemplateDanfe { get; set; }

        public byte[] ArquivoDanfeCustomizada { get; set; }

        public short TemplateDanfce { get; set; }

        public byte[] ArquivoDanfceCustomizada { get; set; }

        public bool UsarServidorSmtpPersonalizado { get; set; }

        public string ServidorSmtp { get; set; }

        /// <summary>
        /// Port is kept as text, so nothing here checks that it is numeric or in range.
        /// </summary>
        public string Porta { get; set; }

        public short Protocolo { get; set; }

        public string EmailRemetente { get; set; }

        public string Login { get; set; }

        public string Senha { get; set; }

        public short IndicadorDeProcessamento { get; set; }

        public bool EnvioAutomaticoDeCanhoto { get; set; }

        public bool EnvioAutomaticoDeInsucesso { get; set; }

        /// <summary>
        /// Decimal-place counts are shorts with no bounds check, so negative values pass through
        /// unchanged.
        /// </summary>
        public short CasasDecimaisParaQuantidade { get; set; }

        public short CasasDecimaisParaPreco { get; set; }

        public short CasasDecimaisParaTotal { get; set; }

        public int AmbientePadrao { get; set; }
    }
}
