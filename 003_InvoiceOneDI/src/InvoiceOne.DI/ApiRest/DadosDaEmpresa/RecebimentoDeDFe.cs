/*
 * Holds the settings for receiving fiscal documents as plain get/set properties with no logic of
 * their own. One group describes a monitored email account: server address, port, SSL, login,
 * notification address, usage percentage, retention days and which folder is watched. Another
 * group holds flags for SEFAZ searches, automatic acknowledgement and a value threshold, plus
 * switches for ERP integration and rule synchronization.
 */
namespace InvoiceOne.DI.ApiRest.DadosDaEmpresa
{
  public class RecebimentoDeDFe
  {
    public bool MonitoramentoDeContaDeEmail { get; set; }
    public string IpDoServidorDeRecebimento { get; set; }
    public int PortaDoServidorDeRecebimento { get; set; }
    public bool UsarSSL { get; set; }
    public string Usuario { get; set; }
    public string Senha { get; set; }
    public string EmailDeNotificacao { get; set; }
    public decimal PercentualMaximoDeUsoDaConta { get; set; }
    public int DiasParamanterEmailNaCaixaDeEntrada { get; set; }
    public bool PastaMonitoradaCaixaDeEntrada { get; set; }
    public bool PastaMonitoradaOutraPasta { get; set; }
    public string CaminhoDaPastaMonitorada { get; set; }
    public string EncaminhamentoDeEmailDeProcessamentoDeNFSe { get; set; }
    public bool EfetuaMonitoramentoDeContaDeEmail { get; set; }
    public bool HabilitarMonitoramentoDeEspacoEmConta { get; set; }
    public bool HabilitarBuscaEspecificaNaSefazModuloMDe { get; set; }
    public bool BuscaAutomaticaNaSefaz { get; set; }
    public bool HabilitarBuscaGlobalNaSefaz { get; set; }
    public bool HabilitarConsultaApenasParaCNPJBaseDiferente { get; set; }
    public bool HabilitarManifestacaoAutomaticaDeCienciaDaOperacao { get; set; }
    public bool HabilitarParaTodosOsDocumentos { get; set; }
    public bool HabilitarApenasParaDocumentosAcimaDe { get; set; }
    public decimal ValorParaTodosOsDocumentosAcimaDe { get; set; }
    public bool HabilitarBuscaEspecificaNaSefaz { get; set; }
    /// <summary>
    /// Differs from HabilitarBuscaEspecificaNaSefazModuloMDe only by the accented í, so the two are
    /// separate properties that hold separate values.
    /// </summary>
    public bool HabilitarBuscaEspecíficaNaSefazModuloMDe { get; set; }
    public bool IntegracaoComOERP { get; set; }
    public string TipoDeConexaoDeEmail { get; set; }
    public bool SincronizarRegrasDaConta { get; set; }
  }
}
