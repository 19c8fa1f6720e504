/*
 * Holds per-company option values for the SettingCompany table adapter. Nearly every property
 * wraps a column field named m_ plus the property name: it reads through a typed conversion such
 * as GetBoolean, GetBool, GetInt32, GetString or GetDateTime, and writes by assigning the field's
 * Value. Enum-typed properties sit on top of integer properties and only cast in both directions.
 * ProcessService loads one of these per company through SettingService.GetSettingByCompanyId,
 * hands it to FabricaDeServicosDaSefaz to get the channel, and reads ProvedorSefazIdEnum itself
 * when filtering responses. The closing methods check whether the company's entity is in the cloud
 * and, only then, prepare its DANFE and SEFAZ XML directories.
 */
using Nampula.DI;
using System;
using TaxOne.Comum.Email.Modelo;
using TaxOne.DI.Entidades;
using TaxOne.DI.Helpers;
using TaxOne.Tipos;

namespace InvoiceOne.DI.Settings
{
    public partial class SettingCompany : TableAdapter
    {
        /// <summary>
        /// The getter converts the stored column value with GetBoolean, and the setter hands the
        /// value to the field's Value unchanged. Whatever happens to a written value is therefore
        /// decided by the field, not by this property. The bool properties below follow the same
        /// shape.
        /// </summary>
        public bool ConsiderarNotaTecnica2020006
        {
            get { return m_ConsiderarNotaTecnica2020006.GetBoolean(); }
            set { m_ConsiderarNotaTecnica2020006.Value = value; }
        }

        public bool ConsiderarObservacoesDoImposto
        {
            get { return m_ConsiderarObservacoesDoImposto.GetBoolean(); }
            set { m_ConsiderarObservacoesDoImposto.Value = value; }
        }

        /// <summary>
        /// Raw number behind TaxRegimeIdIssEnum. Both properties share m_TaxRegimeIssId, so writing
        /// either one changes what the other returns.
        /// </summary>
        public int TaxRegimeIssId
        {
            get { return m_TaxRegimeIssId.GetInt32(); }
            set { m_TaxRegimeIssId.Value = value; }
        }

        /// <summary>
        /// Casts the stored number straight to TaxRegimeIssEnum. A C# cast does not check
        /// membership, so a number with no matching member comes back as an unnamed enum value
        /// instead of failing. The setter turns the enum back into a number with To&lt;int&gt;()
        /// and stores it through TaxRegimeIssId.
        /// </summary>
        public TaxRegimeIssEnum TaxRegimeIdIssEnum
        {
            get { return (TaxRegimeIssEnum)TaxRegimeIssId; }
            set { TaxRegimeIssId = value.To<int>(); }
        }

        public bool ConsiderarMeioPagAdiantamento
        {
            get { return m_ConsiderarMeioPagAdiantamento.GetBoolean(); }
            set { m_ConsiderarMeioPagAdiantamento.Value = value; }
        }

        public bool ConsiderarItensPorUnidadeLinhaEx
        {
            get { return m_ConsiderarItensPorUnidadeLinhaEx.GetBoolean(); }
            set { m_ConsiderarItensPorUnidadeLinhaEx.Value = value; }
        }

        /// <summary>
        /// NF-e and NFC-e each get their own flag for this, in separate columns (see
        /// EnviarRespTecNfce below). Turning on one leaves the other as it was.
        /// </summary>
        public bool EnviarRespTecNfe
        {
            get { return m_EnviarRespTecNfe.GetBoolean(); }
            set { m_EnviarRespTecNfe.Value = value; }
        }

        public bool EnviarRespTecNfce
        {
            get { return m_EnviarRespTecNfce.GetBoolean(); }
            set { m_EnviarRespTecNfce.Value = value; }
        }

        public bool ConsiderarInfoCartaoDasParcelas
        {
            get { return m_ConsiderarInfoCartaoDasParcelas.GetBoolean(); }
            set { m_ConsiderarInfoCartaoDasParcelas.Value = value; }
        }

        public bool ConsiderarNotaTecnica2020005v1
        {
            get { return m_ConsiderarNotaTecnica2020005v1.GetBoolean(); }
            set { m_ConsiderarNotaTecnica2020005v1.Value = value; }
        }

        public bool InfVlIcmsDesoneradoSt
        {
            get { return m_InfVlIcmsDesoneradoSt.GetBoolean(); }
            set { m_InfVlIcmsDesoneradoSt.Value = value; }
        }

        public bool SetLocalRetiradaSap
        {
            get { return m_SetLocalRetiradaSap.GetBoolean(); }
            set { m_SetLocalRetiradaSap.Value = value; }
        }

        public bool SetLocalEntregaSap
        {
            get { return m_SetLocalEntregaSap.GetBoolean(); }
            set { m_SetLocalEntregaSap.Value = value; }
        }

        public bool SetDadosExportacaoSap
        {
            get { return m_SetDadosExportacaoSap.GetBoolean(); }
            set { m_SetDadosExportacaoSap.Value = value; }
        }

        public bool InfVlIcmsSubstituido
        {
            get { return m_InfVlIcmsSubstituido.GetBoolean(); }
            set { m_InfVlIcmsSubstituido.Value = value; }
        }

        public bool InfVlFcpDiferido
        {
            get { return m_InfVlFcpDiferido.GetBoolean(); }
            set { m_InfVlFcpDiferido.Value = value; }
        }

        public bool InfVlFcpEfetivo
        {
            get { return m_InfVlFcpEfetivo.GetBoolean(); }
            set { m_InfVlFcpEfetivo.Value = value; }
        }

        /// <summary>
        /// From here several properties read with GetBool, where the ones above use GetBoolean.
        /// Both conversions come from outside this code, so any difference in how they treat an
        /// empty column cannot be seen here.
        /// </summary>
        public bool IndSincNfce
        {
            get { return m_IndSincNfce.GetBool(); }
            set { m_IndSincNfce.Value = value; }
        }

        public bool DesabilitarTagSemPagamento
        {
            get { return m_DesabilitarTagSemPagamento.GetBool(); }
            set { m_DesabilitarTagSemPagamento.Value = value; }
        }
        public bool ConsiderarAtributoDoLote
        {
            get { return m_ConsiderarAtributoDoLote.GetBool(); }
            set { m_ConsiderarAtributoDoLote.Value = value; }
        }
        public bool DestacarImpRetidoComoOutros
        {
            get { return m_DestacarImpRetidoComoOutros.GetBool(); }
            set { m_DestacarImpRetidoComoOutros.Value = value; }
        }
        public bool EnviarResumoNfe
        {
            get { return m_EnviarResumoNfe.GetBool(); }
            set { m_EnviarResumoNfe.Value = value; }
        }
        /// <summary>
        /// Read through GetDateTime, so what an empty column yields depends on that conversion. The
        /// setter stores the DateTime it is given.
        /// </summary>
        public DateTime UltimoResumoNfe
        {
            get { return m_UltimoResumoNfe.GetDateTime(); }
            set { m_UltimoResumoNfe.Value = value; }
        }
        /// <summary>
        /// Kept as a plain string column. The setter does no checking of its own, so empty or null
        /// goes to Value as given.
        /// </summary>
        public string EmailCopiaEmitente
        {
            get { return m_EmailCopiaEmitente.GetString(); }
            set { m_EmailCopiaEmitente.Value = value; }
        }

        public bool AbaterDesonItemGratuito
        {
            get { return m_AbaterDesonItemGratuito.GetBool(); }
            set { m_AbaterDesonItemGratuito.Value = value; }
        }

        public bool NaoIncluirDesonDescontoNoXml
        {
            get { return m_NaoIncluirDesonDescontoNoXml.GetBool(); }
            set { m_NaoIncluirDesonDescontoNoXml.Value = value; }
        }
        public bool DesconsiderarEmailsCadastrados
        {
            get { return m_DesconsiderarEmailsCadastrados.GetBool(); }
            set { m_DesconsiderarEmailsCadastrados.Value = value; }
        }
        /// <summary>
        /// A string column independent of UtilizarUrlCustomizada and the custom production and
        /// homologation URLs further down. Nothing in this class picks among these URLs.
        /// </summary>
        public string CloudApiUrl
        {
            get { return m_CloudApiUrl.GetString(); }
            set { m_CloudApiUrl.Value = value; }
        }
        /// <summary>
        /// The flag and the directory in DiretorioDanfeSimplificado are separate columns. Turning
        /// the flag on neither requires nor fills a directory here.
        /// </summary>
        public bool HabilitarDanfeSimplificado
        {
            get { return m_HabilitarDanfeSimplificado.GetBool(); }
            set { m_HabilitarDanfeSimplificado.Value = value; }
        }
        public string DiretorioDanfeSimplificado
        {
            get { return m_DiretorioDanfeSimplificado.GetString(); }
            set { m_DiretorioDanfeSimplificado.Value = value; }
        }
        /// <summary>
        /// ValidarBoletosBankPlus, BloquearCancelamentoBank and AlterarStatusBoletoBank are three
        /// independent columns. None of their accessors reads another.
        /// </summary>
        public bool ValidarBoletosBankPlus
        {
            get { return m_ValidarBoletosBankPlus.GetBool(); }
            set { m_ValidarBoletosBankPlus.Value = value; }
        }
        public bool BloquearCancelamentoBank
        {
            get { return m_BloquearCancelamentoBank.GetBool(); }
            set { m_BloquearCancelamentoBank.Value = value; }
        }
        public bool AlterarStatusBoletoBank
        {
            get { return m_AlterarStatusBoletoBank.GetBool(); }
            set { m_AlterarStatusBoletoBank.Value = value; }
        }
        public bool ConsiderarBeneficioPorGrupo
        {
            get { return m_ConsiderarBeneficioPorGrupo.GetBool(); }
            set { m_ConsiderarBeneficioPorGrupo.Value = value; }
        }
        public bool RemoverQuebraLinhaRetornoDoc
        {
            get { return m_RemoverQuebraLinhaRetornoDoc.GetBool(); }
            set { m_RemoverQuebraLinhaRetornoDoc.Value = value; }
        }
        /// <summary>
        /// AtualizarDanfeCustomizadoParaFiliais is stored apart from this flag, so it keeps its
        /// value even while UsarDanfeCustomizado is false.
        /// </summary>
        public bool UsarDanfeCustomizado
        {
            get { return m_UsarDanfeCustomizado.GetBoolean(); }
            set { m_UsarDanfeCustomizado.Value = value; }
        }
        public bool AtualizarDanfeCustomizadoParaFiliais
        {
            get { return m_AtualizarDanfeCustomizadoParaFiliais.GetBoolean(); }
            set { m_AtualizarDanfeCustomizadoParaFiliais.Value = value; }
        }

        /// <summary>
        /// Backed by m_HabilitarCanhotoDigital, not by a field named after the property. A search
        /// for a field under this property's name finds nothing.
        /// </summary>
        public bool UsarCanhotoDigital
        {
            get { return m_HabilitarCanhotoDigital.GetBoolean(); }
            set { m_HabilitarCanhotoDigital.Value = value; }

        }

        /// <summary>
        /// URL, token and secret for the canhoto digital API are three string columns, each read as
        /// stored. Nothing in this class combines them or checks that all three are present.
        /// </summary>
        public string UrlApiCanhotoDigital
        {
            get { return m_UrlApiCanhotoDigital.GetString(); }
            set { m_UrlApiCanhotoDigital.Value = value; }

        }

        public string TokenApiCanhotoDigital
        {
            get { return m_TokenApiCanhotoDigital.GetString(); }
            set { m_TokenApiCanhotoDigital.Value = value; }
        }

        public string SecretApiCanhotoDigital
        {
            get { return m_SecretApiCanhotoDigital.GetString(); }
            set { m_SecretApiCanhotoDigital.Value = value; }
        }

        /// <summary>
        /// Raw provider number. ProvedorSefazIdEnum and ProvedorSefazNaoConfigurado read the same
        /// field.
        /// </summary>
        public int ProvedorSefazId
        {
            get { return m_ProvedorSefazId.GetInt32(); }
            set { m_ProvedorSefazId.Value = value; }
        }

        /// <summary>
        /// Read-only. It looks at the raw Value instead of ProvedorSefazId, so it can tell a column
        /// that was never filled (null or DBNull.Value) from a stored number. That matters because
        /// ApiRest is 0: only this check separates a stored 0 from an empty column, whatever
        /// GetInt32 returns in the empty case.
        /// </summary>
        public bool ProvedorSefazNaoConfigurado
        {
            get { return m_ProvedorSefazId.Value == null || m_ProvedorSefazId.Value == System.DBNull.Value; }
        }

        /// <summary>
        /// Casts the stored number to ProvedorSefazEnum. Because the enum gives several names to
        /// one value, the name read back may differ from the one written. Setting TecnoSpeed stores
        /// 0, and reading returns a value equal to ApiRest, Da4i and Oobj alike.
        /// ProcessService.GetProcessReturn keeps responses only when this differs from Sefaz.
        /// InHouse, SemProvedor, AvalaraBrasil and TaxPlusEsferizado all equal 1, so they are
        /// excluded along with it.
        /// </summary>
        public ProvedorSefazEnum ProvedorSefazIdEnum
        {
            get { return (ProvedorSefazEnum)ProvedorSefazId; }
            set { ProvedorSefazId = value.To<int>(); }
        }

        /// <summary>
        /// The flag and the two URLs below are three separate columns, one URL per environment name
        /// as in ProcessEnviromentEnum, where Homologation equals Ratification. Nothing here picks
        /// between them or checks that a URL is filled when the flag is on.
        /// </summary>
        public bool UtilizarUrlCustomizada
        {
            get { return m_UtilizarUrlCustomizada.GetBool(); }
            set { m_UtilizarUrlCustomizada.Value = value; }
        }

        public string UrlCustomizadaProducao
        {
            get { return m_UrlCustomizadaProducao.GetString(); }
            set { m_UrlCustomizadaProducao.Value = value; }
        }

        public string UrlCustomizadaHomologacao
        {
            get { return m_UrlCustomizadaHomologacao.GetString(); }
            set { m_UrlCustomizadaHomologacao.Value = value; }
        }

        /// <summary>
        /// Each email text comes with its own Habilitar flag in a separate column. The accessors
        /// never consult the flag, so a subject or message can be stored while its flag is false.
        /// </summary>
        public bool HabilitarAssuntoEmailPersonalizado
        {
            get { return m_HabilitarAssuntoEmailPersonalizado.GetBool(); }
            set { m_HabilitarAssuntoEmailPersonalizado.Value = value; }
        }

        public string AssuntoEmailPersonalizado
        {
            get { return m_AssuntoEmailPersonalizado.GetString(); }
            set { m_AssuntoEmailPersonalizado.Value = value; }
        }

        public bool HabilitarMensagemEmailPersonalizada
        {
            get { return m_HabilitarMensagemEmailPersonalizada.GetBool(); }
            set { m_HabilitarMensagemEmailPersonalizada.Value = value; }
        }

        public string MensagemEmailPersonalizada
        {
            get { return m_MensagemEmailPersonalizada.GetString(); }
            set { m_MensagemEmailPersonalizada.Value = value; }
        }

        /// <summary>
        /// Event emails have a second, independent set of flags and texts. Writing these does not
        /// touch the subject and message properties above.
        /// </summary>
        public bool HabilitarAssuntoEventoEmailPersonalizado
        {
            get { return m_HabilitarAssuntoEventoEmailPersonalizado.GetBool(); }
            set { m_HabilitarAssuntoEventoEmailPersonalizado.Value = value; }
        }

        public string AssuntoEventoEmailPersonalizado
        {
            get { return m_AssuntoEventoEmailPersonalizado.GetString(); }
            set { m_AssuntoEventoEmailPersonalizado.Value = value; }
        }

        public bool HabilitarMensagemEventoEmailPersonalizada
        {
            get { return m_HabilitarMensagemEventoEmailPersonalizada.GetBool(); }
            set { m_HabilitarMensagemEventoEmailPersonalizada.Value = value; }
        }

        public string MensagemEventoEmailPersonalizada
        {
            get { return m_MensagemEventoEmailPersonalizada.GetString(); }
            set { m_MensagemEventoEmailPersonalizada.Value = value; }
        }

        /// <summary>
        /// LicenciamentoAtivo and UltimaConsultaLicenciamento are written independently. Updating
        /// one does not refresh the other.
        /// </summary>
        public bool LicenciamentoAtivo
        {
            get { return m_LicenciamentoAtivo.GetBoolean(); }
            set { m_LicenciamentoAtivo.Value = value; }
        }

        public DateTime UltimaConsultaLicenciamento
        {
            get { return m_UltimaConsultaLicenciamento.GetDateTime(); }
            set { m_UltimaConsultaLicenciamento.Value = value; }
        }

        /// <summary>
        /// Integer read through GetInt32. No range is enforced by this property.
        /// </summary>
        public int InteracaoSefaz
        {
            get { return m_InteracaoSefaz.GetInt32(); }
            set { m_InteracaoSefaz.Value = value; }
        }

        /// <summary>
        /// Stored and returned as a string, not converted to a date, unlike
        /// UltimaConsultaLicenciamento above.
        /// </summary>
        public string DtLc
        {
            get { return m_DtLc.GetString(); }
            set { m_DtLc.Value = value; }
        }

        public bool PaginacaoDanfeSimplificado
        {
            get { return m_PaginacaoDanfeSimplificado.GetBool(); }
            set { m_PaginacaoDanfeSimplificado.Value = value; }
        }

        public bool ConsiderarIeIndEstDocumento
        {
            get { return m_ConsiderarIeIndEstDocumento.GetBool(); }
            set { m_ConsiderarIeIndEstDocumento.Value = value; }
        }

        public bool ConsiderarIndFinalDestDocumento
        {
            get { return m_ConsiderarIndFinalDestDocumento.GetBool(); }
            set { m_ConsiderarIndFinalDestDocumento.Value = value; }
        }

        public bool EnviarEmailAutomatico
        {
            get { return m_EnviarEmailAutomatico.GetBool(); }
            set { m_EnviarEmailAutomatico.Value = value; }
        }

        public bool NaoOcultarEmailDoPn
        {
            get { return m_NaoOcultarEmailDoPn.GetBool(); }
            set { m_NaoOcultarEmailDoPn.Value = value; }
        }

        public bool EnviarArquivosEmFormatoZip
        {
            get { return m_EnviarArquivosEmFormatoZip.GetBool(); }
            set { m_EnviarArquivosEmFormatoZip.Value = value; }
        }

        public bool ExigirSenhaDoDanfe
        {
            get { return m_ExigirSenhaDoDanfe.GetBool(); }
            set { m_ExigirSenhaDoDanfe.Value = value; }
        }

        public bool NaoEnviarXmlAutorizado
        {
            get { return m_NaoEnviarXmlAutorizado.GetBool(); }
            set { m_NaoEnviarXmlAutorizado.Value = value; }
        }

        /// <summary>
        /// CscId and CodigoCsc are separate columns. The number and the code are not checked
        /// against each other here.
        /// </summary>
        public int CscId
        {
            get { return m_CscId.GetInt32(); }
            set { m_CscId.Value = value; }
        }

        public string CodigoCsc
        {
            get { return m_CodigoCsc.GetString(); }
            set { m_CodigoCsc.Value = value; }
        }

        public bool SomarVNfEmRecebimentoSeImportacao
        {
            get { return m_SomarVNfEmRecebimentoSeImportacao.GetBool(); }
            set { m_SomarVNfEmRecebimentoSeImportacao.Value = value; }
        }

        public bool LayoutLateralQrCode
        {
            get { return m_LayoutLateralQrCode.GetBool(); }
            set { m_LayoutLateralQrCode.Value = value; }
        }

        /// <summary>
        /// An auto-property with no column field behind it, unlike the others here. Its value lives
        /// only in this object and starts as false in each new instance.
        /// </summary>
        public bool EnvioViaServico { get; set; }

        public bool ConsiderarNotaTecnica2023004
        {
            get { return m_ConsiderarNotaTecnica2023004.GetBoolean(); }
            set { m_ConsiderarNotaTecnica2023004.Value = value; }
        }

        public bool ConsiderarNcmRastro
        {
            get { return m_ConsiderarNcmRastro.GetBoolean(); }
            set { m_ConsiderarNcmRastro.Value = value; }
        }

        public bool InformarTagValorTroco
        {
            get { return m_InformarTagValorTroco.GetBoolean(); }
            set { m_InformarTagValorTroco.Value = value; }
        }

        public string IdTemplatePersonalizado
        {
            get { return m_IdTemplatePersonalizado.GetString(); }
            set { m_IdTemplatePersonalizado.Value = value; }
        }

        public bool GerarDanfeManualmente
        {
            get { return m_GerarDanfeManualmente.GetBoolean(); }
            set { m_GerarDanfeManualmente.Value = value; }
        }

        public bool NaoAplicarArrendondamentoDif
        {
            get { return m_NaoAplicarArrendondamentoDif.GetBoolean(); }
            set { m_NaoAplicarArrendondamentoDif.Value = value; }
        }
        public bool GerarCobrInfDoc
        {
            get { return m_GerarCobrInfDoc.GetBoolean(); }
            set { m_GerarCobrInfDoc.Value = value; }
        }

        public bool GerarInformacoesCreditoPresumido
        {
            get { return m_GerarInformacoesCreditoPresumido.GetBoolean(); }
            set { m_GerarInformacoesCreditoPresumido.Value = value; }
        }

        public bool ConsiderarValorZeroValorPmc
        {
            get { return m_ConsiderarValorZeroValorPmc.GetBoolean(); }
            set { m_ConsiderarValorZeroValorPmc.Value = value; }
        }

        public int FilaServicoId
        {
            get { return m_FilaServicoId.GetInt32(); }
            set { m_FilaServicoId.Value = value; }
        }
        public bool AjustarDpiNoPdf
        {
            get { return m_AjustarDpiNoPdf.GetBoolean(); }
            set { m_AjustarDpiNoPdf.Value = value; }
        }

        public bool PermitirAlterarStatusDeDocumetosFinalizados
        {
            get { return m_PermitirAlterarStatusDeDocumetosFinalizados.GetBoolean(); }
            set { m_PermitirAlterarStatusDeDocumetosFinalizados.Value = value; }
        }

        public bool ConsiderarNotaTecnica2024003
        {
            get { return m_ConsiderarNotaTecnica2024003.GetBoolean(); }
            set { m_ConsiderarNotaTecnica2024003.Value = value; }
        }

        public bool NaoEnviarDanfeAutorizada
        {
            get { return m_NaoEnviarDanfeAutorizada.GetBoolean(); }
            set { m_NaoEnviarDanfeAutorizada.Value = value; }
        }

        public bool NaoDestacarTagPcVcPresumido
        {
            get { return m_NaoDestacarTagPcVcPresumido.GetBoolean(); }
            set { m_NaoDestacarTagPcVcPresumido.Value = value; }
        }

        public bool CsrtResponsavelTec
        {
            get { return m_CsrtResponsavelTec.GetBoolean(); }
            set { m_CsrtResponsavelTec.Value = value; }
        }

        public bool ConsiderarValorTribIbpt
        {
            get { return m_ConsiderarValorTribIbpt.GetBoolean(); }
            set { m_ConsiderarValorTribIbpt.Value = value; }
        }

        /// <summary>
        /// A string column. ImpressaoAutomatica further down is a separate flag, and nothing in
        /// this class links the two.
        /// </summary>
        public string PathToPrint
        {
            get { return m_PathToPrint.GetString(); }
            set { m_PathToPrint.Value = value; }
        }

        public bool ConsiderarNtRefTributaria
        {
            get { return m_ConsiderarNtRefTributaria.GetBoolean(); }
            set { m_ConsiderarNtRefTributaria.Value = value; }
        }

        public bool ConsiderarSchemasSefaz
        {
            get { return m_ConsiderarSchemasSefaz.GetBoolean(); }
            set { m_ConsiderarSchemasSefaz.Value = value; }
        }

        public bool DefinicaoModBCSTAutomatico
        {
            get { return m_DefinicaoModBCSTAutomatico.GetBoolean(); }
            set { m_DefinicaoModBCSTAutomatico.Value = value; }
        }
        public bool CriarDanfeViaDownload
        {
            get { return m_CriarDanfeViaDownload.GetBoolean(); }
            set { m_CriarDanfeViaDownload.Value = value; }
        }

        public bool ImpressaoAutomatica
        {
            get { return m_ImpressaoAutomatica.GetBoolean(); }
            set { m_ImpressaoAutomatica.Value = value; }
        }

        public bool ConsiderarVcideVlrTotalNfeEntrada
        {
            get { return m_ConsiderarVcideVlrTotalNfeEntrada.GetBoolean(); }
            set { m_ConsiderarVcideVlrTotalNfeEntrada.Value = value; }
        }

        public bool ConsiderarValorDoIS
        {
            get { return m_ConsiderarValorDoIS.GetBoolean(); }
            set { m_ConsiderarValorDoIS.Value = value; }
        }

        public bool ConsiderarValorDoCBS
        {
            get { return m_ConsiderarValorDoCBS.GetBoolean(); }
            set { m_ConsiderarValorDoCBS.Value = value; }
        }

        public bool ConsiderarValorDoIBS
        {
            get { return m_ConsiderarValorDoIBS.GetBoolean(); }
            set { m_ConsiderarValorDoIBS.Value = value; }
        }

        public string DiretorioExportacaoLoteDanfe
        {
            get { return m_DiretorioExportacaoLoteDanfe.GetString(); }
            set { m_DiretorioExportacaoLoteDanfe.Value = value; }
        }

        public bool ConsiderarNotaTecnica2025001
        {
            get { return m_ConsiderarNotaTecnica2025001.GetBoolean(); }
            set { m_ConsiderarNotaTecnica2025001.Value = value; }
        }

        public bool EnviarEmailSeparadoTransp
        {
            get { return m_EnviarEmailSeparadoTransp.GetBoolean(); }
            set { m_EnviarEmailSeparadoTransp.Value = value; }
        }

        /// <summary>
        /// Raw number shared with QrCodeNfceEnum below, so writing either one changes the other.
        /// </summary>
        public int QrCodeNfce
        {
            get { return 
m_QrCodeNfce.GetInt32(); }
            set { m_QrCodeNfce.Value = value; }
        }

        /// <summary>
        /// Same cast pattern as TaxRegimeIdIssEnum: numbers without a member come back unnamed
        /// rather than failing, and the setter writes through QrCodeNfce using To&lt;int&gt;().
        /// </summary>
        public QrCodeNfceEnum QrCodeNfceEnum
        {
            get { return (QrCodeNfceEnum)QrCodeNfce; }
            set { QrCodeNfce = value.To<int>(); }
        }

        public bool PreencherIncotermSeVazio
        {
            get { return m_PreencherIncotermSeVazio.GetBoolean(); }
            set { m_PreencherIncotermSeVazio.Value = value; }
        }

        /// <summary>
        /// A separate flag. CreateAllDirectoriesIfNeeded below handles only the DANFE and SEFAZ XML
        /// paths and does not read it.
        /// </summary>
        public bool CriarSubpastasPorPeriodo
        {
            get { return m_CriarSubpastasPorPeriodo.GetBoolean(); }
            set { m_CriarSubpastasPorPeriodo.Value = value; }
        }

        public int ProvedorDeEmailId
        {
            get { return m_ProvedorDeEmailId.GetInt32(); }
            set { m_ProvedorDeEmailId.Value = value; }
        }

        /// <summary>
        /// Declared with the full namespace, but the getter casts to the same ProvedorDeEmailEnum
        /// that the using directive imports. The setter stores the number through
        /// ProvedorDeEmailId.
        /// </summary>
        public TaxOne.Comum.Email.Modelo.ProvedorDeEmailEnum ProvedorDeEmailIdEnum
        {
            get { return (ProvedorDeEmailEnum)ProvedorDeEmailId; }
            set { ProvedorDeEmailId = value.To<int>(); }
        }

        /// <summary>
        /// ClientIdEmail, SecretIdEmail, TenantIdEmail and RefreshTokenEmailTk are four string
        /// columns beside ProvedorDeEmailId. This class reads and writes each one on its own,
        /// without checking it against the chosen provider.
        /// </summary>
        public string ClientIdEmail
        {
            get { return m_ClientIdEmail.GetString(); }
            set { m_ClientIdEmail.Value = value; }
        }

        public string SecretIdEmail
        {
            get { return m_SecretIdEmail.GetString(); }
            set { m_SecretIdEmail.Value = value; }
        }

        public string TenantIdEmail
        {
            get { return m_TenantIdEmail.GetString(); }
            set { m_TenantIdEmail.Value = value; }
        }

        public string RefreshTokenEmailTk
        {
            get { return m_RefreshTokenEmailTk.GetString(); }
            set { m_RefreshTokenEmailTk.Value = value; }
        }

        public bool ExibirFCPsemPercentualTributado
        {
            get { return m_ExibirFCPsemPercentualTributado.GetBoolean(); }
            set { m_ExibirFCPsemPercentualTributado.Value = value; }
        }

        /// <summary>
        /// ValidarPrazoDeCancelamento, PrazoDeCancelamento and NaoCancelForaPrazo are separate
        /// columns. This code fixes no unit for the deadline, and nothing here ties the number to
        /// either flag.
        /// </summary>
        public bool ValidarPrazoDeCancelamento
        {
            get { return m_ValidarPrazoDeCancelamento.GetBoolean(); }
            set { m_ValidarPrazoDeCancelamento.Value = value; }
        }

        public int PrazoDeCancelamento
        {
            get { return m_PrazoDeCancelamento.GetInt32(); }
            set { m_PrazoDeCancelamento.Value = value; }
        }

        public bool ConsiderarCabecalhoXmlOobj
        {
            get { return m_ConsiderarCabecalhoXmlOobj.GetBoolean(); }
            set { m_ConsiderarCabecalhoXmlOobj.Value = value; }
        }

        public bool HablitarDeterminacaoCst
        {
            get { return m_HablitarDeterminacaoCst.GetBoolean(); }
            set { m_HablitarDeterminacaoCst.Value = value; }
        }
        /// <summary>
        /// DtlcReformaFast is a string column, while DtLicenRefFast beside it is a DateTime. They
        /// are written independently.
        /// </summary>
        public string DtlcReformaFast
        {
            get { return m_DtlcReformaFast.GetString(); }
            set { m_DtlcReformaFast.Value = value; }
        }

        public DateTime DtLicenRefFast
        {
            get { return m_DtLicenRefFast.GetDateTime(); }
            set { m_DtLicenRefFast.Value = value; }
        }

        /// <summary>
        /// Nullable in its signature. The setter assigns the boxed value, so a null DateTime?
        /// becomes a null reference in Value. The getter goes through GetDateTime, so whether an
        /// empty column reads back as null depends on what that conversion returns.
        /// </summary>
        public DateTime? VigenciaReformaTributaria
        {
            get { return m_VigenciaReformaTributaria.GetDateTime(); }
            set { m_VigenciaReformaTributaria.Value = value; }
        }

        public bool RefFastAtiva
        {
            get { return m_RefFastAtiva.GetBoolean(); }
            set { m_RefFastAtiva.Value = value; }
        }

        public bool NaoCancelForaPrazo
        {
            get { return m_NaoCancelForaPrazo.GetBoolean(); }
            set { m_NaoCancelForaPrazo.Value = value; }
        }

        public bool HabilitarTagPagMarketingDevolucao
        {
            get { return m_HabilitarTagPagMarketingDevolucao.GetBoolean(); }
            set { m_HabilitarTagPagMarketingDevolucao.Value = value; }
        }

        public bool ValidarExistenciaCclass
        {
            get { return m_ValidarExistenciaCclass.GetBoolean(); }
            set { m_ValidarExistenciaCclass.Value = value; }
        }

        public bool HabilitarNaoEnviaEmailDeDevolucao
        {
            get { return m_HabilitarNaoEnviaEmailDeDevolucao.GetBoolean(); }
            set { m_HabilitarNaoEnviaEmailDeDevolucao.Value = value; }
        }

        public bool NaoPermiteEnviarDocCanceladoNoSap
        {
            get { return m_NaoPermiteEnviarDocCanceladoNoSap.GetBoolean(); }
            set { m_NaoPermiteEnviarDocCanceladoNoSap.Value = value; }
        }

        public bool NaoGerarImpostosNotasDebitoCredito
        {
            get { return m_NaoGerarImpostosNotasDebitoCredito.GetBoolean(); }
            set { m_NaoGerarImpostosNotasDebitoCredito.Value = value; }
        }

        public bool RemoveCaracteresEspeciais
        {
            get { return m_RemoveCaracteresEspeciais.GetBoolean(); }
            set { m_RemoveCaracteresEspeciais.Value = value; }
        }

        public bool SomarVafrmmAoTotalNfEntrada
        {
            get { return m_SomarVafrmmAoTotalNfEntrada.GetBoolean(); }
            set { m_SomarVafrmmAoTotalNfEntrada.Value = value; }
        }

        public bool ImportarXmlParaAnexo
        {
            get { return m_ImportarXmlParaAnexo.GetBoolean(); }
            set { m_ImportarXmlParaAnexo.Value = value; }
        }

        public bool ImportarDanfeParaAnexo
        {
            get { return m_ImportarDanfeParaAnexo.GetBoolean(); }
            set { m_ImportarDanfeParaAnexo.Value = value; }
        }

        public bool RemoveCaractEspItem
        {
            get { return m_RemoveCaractEspItem.GetBoolean(); }
            set { m_RemoveCaractEspItem.Value = value; }
        }

        public bool ManterCaracteresEspeciaisLogradouroXml
        {
            get { return m_ManterCaracteresEspeciaisLogradouroXml.GetBoolean(); }
            set { m_ManterCaracteresEspeciaisLogradouroXml.Value = value; }
        }

        public bool ConsiderarLogomarcaDoUsuario
        {
            get { return m_ConsiderarLogomarcaDoUsuario.GetBoolean(); }
            set { m_ConsiderarLogomarcaDoUsuario.Value = value; }
        }

        public bool NaoConsiderarDescontoItemGratuito
        {
            get { return m_NaoConsiderarDescontoItemGratuito.GetBoolean(); }
            set { m_NaoConsiderarDescontoItemGratuito.Value = value; }
        }

        /// <summary>
        /// An integer column separate from HabilitarDanfeSimplificado and
        /// PaginacaoDanfeSimplificado. No list of valid numbers appears in this class.
        /// </summary>
        public int VersaoDanfeSimplificada
        {
            get { return m_VersaoDanfeSimplificada.GetInt32(); }
            set { m_VersaoDanfeSimplificada.Value = value; }
        }

        public string TokenApiIbpt
        {
            get { return m_TokenApiIbpt.GetString(); }
            set { m_TokenApiIbpt.Value = value; }
        }

        public bool PermitirOutrosTiposEmbalagensXml
        {
            get { return m_PermitirOutrosTiposEmbalagensXml.GetBoolean(); }
            set { m_PermitirOutrosTiposEmbalagensXml.Value = value; }
        }

        public bool DFeReferenciadoPorItemDevolucao
        {
            get { return m_DFeReferenciadoPorItemDevolucao.GetBoolean(); }
            set { m_DFeReferenciadoPorItemDevolucao.Value = value; }
        }

        public bool ConsiderarNotaTecnica2026008
        {
            get { return m_ConsiderarNotaTecnica2026008.GetBoolean(); }
            set { m_ConsiderarNotaTecnica2026008.Value = value; }
        }

        public bool AtualizacaoSchemaIbsCbsMonofasico
        {
            get { return m_AtualizacaoSchemaIbsCbsMonofasico.GetBoolean(); }
            set { m_AtualizacaoSchemaIbsCbsMonofasico.Value = value; }
        }
        /// <summary>
        /// Prepares output folders only for a cloud entity and returns at once for any other, so no
        /// directory work happens then. For a cloud entity it hands the DANFE path first, then the
        /// SEFAZ XML path, to CriarDiretorioCasoNaoExistir.
        /// </summary>
        public void CreateAllDirectoriesIfNeeded()
        {
            if (!EntidadeEstaNoAmbienteCloud())
                return;

            // The entity is fetched again here because the check above got its own entity from
            // ObtenhaEntidade and did not return it. This one object then serves both path
            // lookups.
            var entidade = ObtenhaEntidade();
            CriarDiretorioCasoNaoExistir(GetPathToDanfe(entidade));
            CriarDiretorioCasoNaoExistir(GetPathToSefazXml(entidade));
        }

        /// <summary>
        /// True only when the entity has a non-empty CompanyDb and IsCloud is set. The &amp;&amp;
        /// stops at an empty CompanyDb, so IsCloud is not read in that case. With no argument it
        /// falls back to ObtenhaEntidade. Example: CompanyDb "A" with IsCloud false gives false;
        /// CompanyDb "" gives false whatever IsCloud holds.
        /// </summary>
        public bool EntidadeEstaNoAmbienteCloud(Entidade entidade = null)
        {
            entidade = entidade ?? ObtenhaEntidade();

            return !string.IsNullOrEmpty(entidade.CompanyDb) && entidade.IsCloud;
        }

        /// <summary>
        /// Both path getters return this setting's own PathToSefazXml and PathToDanfe values.
        /// CreateAllDirectoriesIfNeeded passes them on, so the folders it prepares are the ones
        /// stored on this setting.
        /// </summary>
        public string GetPathToSefazXml(Entidade entidade = null) => PathToSefazXml;
        public string GetPathToDanfe(Entidade entidade = null) => PathToDanfe;
    }
}
