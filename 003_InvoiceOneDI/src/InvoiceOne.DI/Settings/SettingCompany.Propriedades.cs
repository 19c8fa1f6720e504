using System;
using System.Text;
using Nampula.DI;
using TaxOne.DI.Entidades;
using TaxOne.Tipos;
using System.Data;
using Newtonsoft.Json;

namespace InvoiceOne.DI.Settings
{
	/// <summary>
	/// Configurações da empresa para geração de NFe e NFSE.
	/// </summary>
	public partial class SettingCompany : Nampula.DI.TableAdapter
	{
		private void SettingCompany_OnBeforeRemove(object sender, TableAdapterEventArgs e)
		{
			CheckIfExistsRecord();
		}

		private void SettingCompany_OnBeforeSave(object sender, TableAdapterEventArgs e)
		{
			if (VigenciaReformaTributaria == DateTime.MinValue)
			{
				VigenciaReformaTributaria = null;
			}
			if (!ConsiderarNtRefTributaria)
			{
				ConsiderarValorDoIBS = ConsiderarValorDoCBS = ConsiderarValorDoIS = HablitarDeterminacaoCst = false;
				VigenciaReformaTributaria = null;
			}


            if (this.ValidarPrazoDeCancelamento && this.PrazoDeCancelamento <= 0)
            {
                throw new Exception("Prazo para cancelamento deve ser informado.");
            }
            else if (this.ProvedorSefazIdEnum == ProvedorSefazEnum.ApiRestPersonalizado)
            {
                if (string.IsNullOrWhiteSpace(this.UrlCustomizadaProducao))
                {
                    throw new Exception("Informe a Url de produção.");
                }
                else if (string.IsNullOrWhiteSpace(this.UrlCustomizadaHomologacao))
                {
                    throw new Exception("Informe a Url de teste.");
                }
            }
            if (this.HabilitarDanfeSimplificado)
            {
                if (string.IsNullOrWhiteSpace(this.DiretorioDanfeSimplificado))
                {
                    throw new Exception("Informe um diretório para o DANFe Simplificado.");
                }
                else if (this.DiretorioDanfeSimplificado == this.PathToDanfe)
                {
                    throw new Exception("Diretório do DANFe não pode ser o mesmo para o DANFe Simplificado.");
                }
            }
			// Em modo de contingência, data/hora e justificativa (com pelo menos 15 caracteres) são obrigatórias
            if (this.EmissionIdEnum != EmissionTypeEnum.Normal
            || this.EmissionNfceIdEnum != EmissionTypeNfceEnum.Normal)
            {
                if (this.DataHoraContingencia <= DateTime.MinValue)
                {
                    throw new Exception("Favor informar a data/hora da entrada em contingência.");
                }
                if (string.IsNullOrWhiteSpace(this.JustificativaContingencia))
                {
                    throw new Exception("Favor informar a Justificativa da entrada em contingência.");
                }
                if (this.JustificativaContingencia.Length < 15)
                {
                    throw new Exception("Favor informar a Justificativa da entrada em contingência com pelo menos 15 caracteres.");
                }
            }
            if (ProvedorSefazIdEnum == ProvedorSefazEnum.ApiRest)
            {
                if (EnviromentIdEnum == ProcessEnviromentEnum.Production
                && ApiTestUrl)
                {
                    throw new Exception("Url de teste configurada em ambiente de produção.");
                }
                else if (EnviromentIdEnum == ProcessEnviromentEnum.Ratification
                && !ApiTestUrl)
                {
                    throw new Exception("Url de teste deve ser configurada em ambiente de homologação.");
                }
                // Validar se a Porta SMTP está preenchida
                if (MailEnabled && MailSmtpPort.IsZeroOrNull())
                {
                    throw new Exception("O campo Porta SMTP não pode ficar vazio.");
                }
            }
            else if (ProvedorSefazIdEnum == ProvedorSefazEnum.CloudFiori
            && string.IsNullOrWhiteSpace(this.CloudApiUrl))
            {
                throw new Exception("Informe a url da API Cloud");
            }
			if (InteracaoSefaz <= 0)
			{
				InteracaoSefaz = 20;
			}
			UtilizarUrlCustomizada = ProvedorSefazIdEnum == ProvedorSefazEnum.ApiRestPersonalizado;
		}

        /// <summary>
        /// Construtor de copia a partir de outra instancia de SettingCompany.
        /// </summary>
        public SettingCompany(SettingCompany pSettingCompany) : this()
        {
            CopyBy(pSettingCompany);
        }

		public int Id
		{
			get { return m_Id.GetInt32(); }
			set { m_Id.Value = value; }
		}

		/// <summary>
		/// Codigo da empresa
		/// </summary>
		public int CompanyId
		{
			get { return m_CompanyId.GetInt32(); }
			set { m_CompanyId.Value = value; }
		}

		/// <summary>
		/// Nome da empresa
		/// </summary>
		public string CompanyName
		{
			get { return m_CompanyName.GetString(); }
			set { m_CompanyName.Value = value; }
		}

		/// <summary>
		/// Tipo de emissão para NFe
		/// </summary>
		public int EmissionTypeId
		{
			get { return m_EmissionTypeId.GetInt32(); }
			set { m_EmissionTypeId.Value = value; }
		}

		/// <summary>
		/// Tipo de emissão para NFe
		/// </summary>
		public EmissionTypeEnum EmissionIdEnum
		{
			get { return (EmissionTypeEnum)EmissionTypeId; }
			set { EmissionTypeId = value.To<int>(); }
		}

		/// <summary>
		/// Tipo de emissão para NFCe
		/// </summary>
		public int EmissionTypeNfceId
		{
			get { return m_EmissionTypeNfceId.GetInt32(); }
			set { m_EmissionTypeNfceId.Value = value; }
		}

		/// <summary>
		/// Tipo de emissão para NFCe
		/// </summary>
		public EmissionTypeNfceEnum EmissionNfceIdEnum
		{
			get { return (EmissionTypeNfceEnum)EmissionTypeNfceId; }
			set { EmissionTypeNfceId = value.To<int>(); }
		}

		/// <summary>
		/// Nome do banco de dados
		/// </summary>
		public string CompanyDb
		{
			get { return m_CompanyDb.GetString(); }
			set { m_CompanyDb.Value = value; }
		}

		/// <summary>
		/// Id do ambiente de execução
		/// </summary>
		public int EnviromentId
		{
			get { return m_EnviromentId.GetInt32(); }
			set { m_EnviromentId.Value = value; }
		}

		/// <summary>
		/// Ambiente de execução
		/// </summary>
		public ProcessEnviromentEnum EnviromentIdEnum
		{
			get { return (ProcessEnviromentEnum)EnviromentId; }
			set { EnviromentId = value.To<int>(); }
		}

		/// <summary>
		/// FLAG de cancelamento ou não de NF de devolucao
		/// </summary>
		public bool CancelDocumentByDevolution
		{
			get { return m_CancelDocumentByDevolution.GetBoolean(); }
			set { m_CancelDocumentByDevolution.Value = value; }
		}

		/// <summary>
		/// Verificar status do documento antes de cancelar
		/// </summary>
		public bool VerificarStatusDocumentoAntesCancelar
		{
			get { return m_VerificarStatusDocumentoAntesCancelar.GetBoolean(); }
			set { m_VerificarStatusDocumentoAntesCancelar.Value = value; }
		}

		/// <summary>
		/// Caminho para Danfe
		/// </summary>
		public string PathToDanfe
		{
			get { return m_PathToDanfe.GetString(); }
			set { m_PathToDanfe.Value = value; }
		}

		/// <summary>
		/// Regime do contribuitin
		/// </summary>
		public int TaxRegimeId
		{
			get { return m_TaxRegimeId.GetInt32(); }
			set { m_TaxRegimeId.Value = value; }
		}

		/// <summary>
		/// Regime do contribuitin
		/// </summary>
		public TaxRegimeEnum TaxRegimeIdEnum
		{
			get { return (TaxRegimeEnum)TaxRegimeId; }
			set { TaxRegimeId = value.To<int>(); }
		}

		/// <summary>
		/// Tag infAdProd é gerada cada item da nota contendo o valor do campo referente ao código de barras do item no cadastro cadastro
		/// </summary>
		public bool CreateBatchTag
		{
			get { return m_CreateBatchTag.GetBool(); }
			set { m_CreateBatchTag.Value = value; }
		}

		/// <summary>
		/// Flag para não gerar a data da saída de mercadoria  na tag <dsaiEnt></dsaiEnt>
		/// </summary>
		public bool CreateDateOutTag
		{
			get { return m_CreateDateOutTag.GetBool(); }
			set { m_CreateDateOutTag.Value = value; }
		}

		/// <summary>
		/// Flag para não gerar Tag de cobrança, quando o documento de faturamento seja NFe
		/// </summary>
		public bool NotCreateCobrTag
		{
			get { return m_NotCreateCobrTag.GetBool(); }
			set { m_NotCreateCobrTag.Value = value; }
		}

		/// <summary>
		/// Flag para informar Tag de cobrança quando o documento for NFe de devolução
		/// </summary>
		public bool GerarTagCobrEmDevol
		{
			get { return m_GerarTagCobrEmDevol.GetBool(); }
			set { m_GerarTagCobrEmDevol.Value = value; }
		}

		/// <summary>
		/// Pega o campo Número do Catálogo do Fornecedor para pegar o PartNumber
		/// </summary>
		public bool UseSuppCatNumForItemCode
		{
			get { return m_UseSuppCatNumForItemCode.GetBool(); }
			set { m_UseSuppCatNumForItemCode.Value = value; }
		}

		/// <summary>
		/// Pega o campo Número do Catálogo do Fornecedor para pegar o PartNumber APENAS em docs de NFe de Crédito
		/// </summary>
		public bool UseSuppCatNumForItemCodeOnlyCredit
		{
			get { return m_UseSuppCatNumForItemCodeOnlyCredit.GetBool(); }
			set { m_UseSuppCatNumForItemCodeOnlyCredit.Value = value; }
		}

		/// <summary>
		/// Flag para marcar que o usuário alterou o campo do código de barras do item
		/// </summary>
		public bool CodeBarSourceChanged
		{
			get { return m_CodeBarSourceChanged.GetBoolean(); }
			set { m_CodeBarSourceChanged.Value = value; }
		}

		/// <summary>
		/// Campo do código de barras do item
		/// </summary>
		public string CodeBarSourceFieldName
		{
			get { return m_CodeBarSourceFieldName.GetString(); }
			set { m_CodeBarSourceFieldName.Value = value; }
		}

        /// <summary>
        /// Id das configurações da empresa no banco de dados.
        /// </summary>
        public int IdOld { get; set; }

		/// <summary>
		/// Define se o envio de e-mail para a transportadora será feito
		/// </summary>
		public bool IsSendMailToCarrier
		{
			get { return m_IsSendMailToCarrier.GetBoolean(); }
			set { m_IsSendMailToCarrier.Value = value; }
		}
		
		/// <summary>
		/// Define se o envio de e-mail para o consignatario será feito
		/// </summary>
		public bool IsSendMailToContact
		{
			get { return m_IsSendMailToContact.GetBoolean(); }
			set { m_IsSendMailToContact.Value = value; }
		}

		/// <summary>
		/// Determina se o e-mail de cópia será enviado quando transportador ou consignatario estiverem NÃO marcados 
		/// </summary>
		public bool IsSendEmailCopySalesPerson
		{
			get { return m_IsSendEmailCopySalesPerson.GetBoolean(); }
			set { m_IsSendEmailCopySalesPerson.Value = value; }
		}

		/// <summary>
		/// Preço unitário e o valor total com decimais do SAP
		/// </summary>
		public bool UseDecimalFromSbo
		{
			get { return m_UseDecimalFromSbo.GetBoolean(); }
			set { m_UseDecimalFromSbo.Value = value; }
		}

		/// <summary>
		/// Usa o CNPJ e o código do parceiro para localiza-lo
		/// </summary>
		public bool UseDocForPartner
		{
			get { return m_UseDocForPartner.GetBoolean(); }
			set { m_UseDocForPartner.Value = value; }
		}

		/// <summary>
		/// Pegar código de barra do item da linha
		/// </summary>
		public bool CodeBarFromLine
		{
			get { return m_CodeBarFromLine.GetBoolean(); }
			set { m_CodeBarFromLine.Value = value; }
		}

		/// <summary>
		/// Flag para não gerar TAG excTIPI
		/// </summary>
		public bool NotGenerateTagExTipi
		{
			get { return m_NotGenerateTagExTipi.GetBoolean(); }
			set { m_NotGenerateTagExTipi.Value = value; }
		}

		/// <summary>
		/// Utilizar o destinario como transportador
		/// </summary>
		public bool UseClientAsTransporter
		{
			get { return m_UseClientAsTransporter.GetBoolean(); }
			set { m_UseClientAsTransporter.Value = value; }
		}

		/// <summary>
		/// Valida se o destinario deve ser utilizado como transportador e que o campo TransporterCardCode deve ser preenchido
		/// </summary>
		internal void ChekcIfTransporterCordExists()
		{
			if (UseClientAsTransporter && string.IsNullOrWhiteSpace(TransporterCardCode))
			{
				throw new Exception("Código do tranportador é obrigatório quando o destinário for o transportador.");
			}
		}

		/// <summary>
		/// Código do parceiro de negócio no SBO que representa o transportador das mercadorias
		/// </summary>
		public string TransporterCardCode
		{
			get { return m_TransporterCardCode.GetString(); }
			set { m_TransporterCardCode.Value = value; }
		}

		/// <summary>
		/// Campo que define que as notas fiscais de devoluacao devam gerar notas de baixa de estoque de recebimento de mercadorias
		/// </summary>
		public bool NfeGenerateChargeBack
		{
			get { return m_NfeGenerateChargeBack.GetBoolean(); }
			set { m_NfeGenerateChargeBack.Value = value; }
		}

		/// <summary>
		/// Período de tempo para o processamento das Notas Fiscais para o módulo de recebimento de mercadorias (Charge Back)
		/// </summary>
		public int TimeChargeBack
		{
			get { return m_TimeChargeBack.GetInt32(); }
			set { m_TimeChargeBack.Value = value; }
		}

		/// <summary>
		/// Caminho onde a XML será gerado na importação de Notas no módulo de TaxParser
		/// </summary>
		public string PathToNfeImport
		{
			get { return m_PathToNfeImport.GetString(); }
			set { m_PathToNfeImport.Value = value; }
		}

		/// <summary>
		/// Flag para informar se a o XML está enviado no manual.
		/// </summary>
		public bool IsSendManual
		{
			get { return m_IsSendManual.GetBoolean(); }
			set { m_IsSendManual.Value = value; }
		}

		/// <summary>
		/// Verifica se a nota atual é do regime simples
		/// </summary>
		public bool IsSimpleRegime()
		{
			return TaxRegimeIdEnum == TaxRegimeEnum.Simple || TaxRegimeIdEnum == TaxRegimeEnum.MEI;
		}

		/// <summary>
		/// Gerar TAGS <xPed> e <nItemPed>
		/// </summary>
		public bool GenerateTagXPedAndNItemPed
		{
			get { return m_GenerateTagXPedAndNItemPed.GetBoolean(); }
			set { m_GenerateTagXPedAndNItemPed.Value = value; }
		}

		/// <summary>
		/// Campo de usuario para gerar TAG <xPed>
		/// </summary>
		public string TagXPedFieldName
		{
			get { return m_TagXPedFieldName.GetString(); }
			set { m_TagXPedFieldName.Value = value; }
		}

		/// <summary>
		/// Campo de usuario para gerar TAG <nItemPed> 
		/// </summary>
		public string TagNItemPedFieldName
		{
			get { return m_TagNItemPedFieldName.GetString(); }
			set { m_TagNItemPedFieldName.Value = value; }
		}

		/// <summary>
		/// Habitliar geração de TAG de Compra Box
		/// </summary>
		public bool GenerateTagCompraCheckBox
		{
			get { return m_GenerateTagCompraCheckBox.GetBoolean(); }
			set { m_GenerateTagCompraCheckBox.Value = value; }
		}


		/// <summary>
		/// Gerar TAG de Compra XCont
		/// </summary>
		public bool GenerateTagCompraXContCheckBox
		{
			get { return m_GenerateTagCompraXContCheckBox.GetBoolean(); }
			set { m_GenerateTagCompraXContCheckBox.Value = value; }
		}


		/// <summary>
		/// Gerar TAG de Compra XPed
		/// </summary>
		public bool GenerateTagCompraXPedCheckBox
		{
			get { return m_GenerateTagCompraXPedCheckBox.GetBoolean(); }
			set { m_GenerateTagCompraXPedCheckBox.Value = value; }
		}


		/// <summary>
		/// Gerar TAG de Compra XnEmp
		/// </summary>
		public bool GenerateTagCompraXnEmpCheckBox
		{
			get { return m_GenerateTagCompraXnEmpCheckBox.GetBoolean(); }
			set { m_GenerateTagCompraXnEmpCheckBox.Value = value; }
		}


		/// <summary>
		/// Campo de usuário para gerar TAG de Compra XnEmp
		/// </summary>
		public string TagCompraXnEmpFieldName
		{
			get { return m_TagCompraXnEmpFieldName.GetString(); }
			set { m_TagCompraXnEmpFieldName.Value = value; }
		}


		/// <summary>
		/// Campo de usuário para gerar TAG de Compra XCont
		/// </summary>
		public string TagCompraXContFieldName
		{
			get { return m_TagCompraXContFieldName.GetString(); }
			set { m_TagCompraXContFieldName.Value = value; }
		}


		/// <summary>
		/// Campo de usuário para gerar TAG de Compra XPed
		/// </summary>
		public string TagCompraXPedFieldName
		{
			get { return m_TagCompraXPedFieldName.GetString(); }
			set { m_TagCompraXPedFieldName.Value = value; }
		}

		/// <summary>
		/// Versão do Layout/WebService selecionado para NF-e
		/// </summary>
		public int LayoutVersionId
		{
			get { return m_LayoutVersionId.GetInt32(); }
			set { m_LayoutVersionId.Value = value; }
		}

		public LayoutVersionEnum LayoutVersionEnum
		{
			get { return (LayoutVersionEnum)LayoutVersionId; }
			set { LayoutVersionId = value.To<int>(); }
		}

		/// <summary>
		/// Versão do Layout/WebService selecionado para NFC-e
		/// </summary>
		public int LayoutVersionNfceId
		{
			get { return m_LayoutVersionNfceId.GetInt32(); }
			set { m_LayoutVersionNfceId.Value = value; }
		}

		/// <summary>
		/// Data/hora que o modo de contingência foi ativado na empresa fora do sistema do TaxOne.
		/// </summary>
		public DateTime DataHoraContingencia
		{
			get { return m_DataHoraContingencia.GetDateTime(); }
			set { m_DataHoraContingencia.Value = value; }
		}

		/// <summary>
		/// Justificativa de contingência.
		/// </summary>
		public string JustificativaContingencia
		{
			get { return m_JustificativaContingencia.GetString(); }
			set { m_JustificativaContingencia.Value = value; }
		}

		/// <summary>
		/// Valida se o item foi alterado mais não foi preenchido
		/// </summary>
		internal void ChekcIfChangedItemNull()
		{
			if (string.IsNullOrWhiteSpace(CodeBarSourceFieldName))
			{
				throw new Exception("Nome do Campo do código de barras do item não pode ser em branco");
			}
		}


		/// <summary>
		/// Gerar evento de prazo de cancelamento
		/// </summary>
		public bool GenerateCancelNfeEvent
		{
			get { return m_GenerateCancelNfeEvent.GetBoolean(); }
			set { m_GenerateCancelNfeEvent.Value = value; }
		}


		/// <summary>
		/// Gerar tag de evento com hora
		/// </summary>
		public bool CreateEventHourTag
		{
			get { return m_CreateEventHourTag.GetBoolean(); }
			set { m_CreateEventHourTag.Value = value; }
		}


		/// <summary>
		/// Pasta para salvar XMLs em Comum\SEFAZ
		/// </summary>
		public string PathToSefazXml
		{
			get { return m_PathToSefazXml.GetString(); }
			set { m_PathToSefazXml.Value = value; }
		}


        /// <summary>
        /// Imprimir base de cálculo quando for composição de imposto
        /// </summary>
        public bool PrintBaseCalcWhenTaxComp
        {
            get { return m_PrintBaseCalcWhenTaxComp.GetBoolean(); }
            set { m_PrintBaseCalcWhenTaxComp.Value = value; }
        }

		/// <summary>
		/// Calcular total do item considerando o desconto da linha
		/// </summary>
		public bool ConsiderDiscountDocumentLine
        {
			get { return m_ConsiderDiscountDocumentLine.GetBoolean(); }
			set { m_ConsiderDiscountDocumentLine.Value = value; }
		}


		/// <summary>
		/// Campo para informar que os dados do item devem ser obtidos pelo master data
		/// </summary>
		public bool GetItemFromMasterData
        {
			get { return m_GetItemFromMasterData.GetBoolean(); }
			set { m_GetItemFromMasterData.Value = value; }
		}


		/// <summary>
		/// Informar ao usuário qual imposto não está na tela de impostos da NFe
		/// </summary>
		public bool HighlightTaxForAllCustomers
        {
			get { return m_HighlightTaxForAllCustomers.GetBoolean(); }
			set { m_HighlightTaxForAllCustomers.Value = value; }
		}


		/// <summary>
		/// Serão incluídos no comentário os dados do lote na NFe
		/// </summary>
		public bool SetCommentBatch
        {
			get { return m_SetCommentBatch.GetBoolean(); }
			set { m_SetCommentBatch.Value = value; }
		}


		/// <summary>
		/// Serão incluídos no comentário os dados do serial na NFe
		/// </summary>
		public bool SetCommentSerial
        {
			get { return m_SetCommentSerial.GetBoolean(); }
			set { m_SetCommentSerial.Value = value; }
		}


		/// <summary>
		/// Utilizar o campo Natureza de Operação Detalhada
		/// </summary>
		public bool UseDescUsageForNatOp
		{
			get { return m_UseDescUsageForNatOp.GetBoolean(); }
			set { m_UseDescUsageForNatOp.Value = value; }
		}


		/// <summary>
		/// Desabilitar o Escape do XML
		/// </summary>
		public bool DisableXmlEscape
        {
			get { return m_DisableXmlEscape.GetBoolean(); }
			set { m_DisableXmlEscape.Value = value; }
		}


		/// <summary>
		/// Selecionar campo de usuário que receber o código ANTT
		/// </summary>
		public bool PermitirInformarCodigoAntt
        {
			get { return m_PermitirInformarCodigoAntt.GetBoolean(); }
			set { m_PermitirInformarCodigoAntt.Value = value; }
		}


		/// <summary>
		/// Código ANTT do veículo de transporte
		/// </summary>
		public string CodigoAnttFieldName
        {
			get { return m_CodigoAnttFieldName.GetString(); }
			set { m_CodigoAnttFieldName.Value = value; }
		}


		/// <summary>
		/// Selecionar campo de usuário que receber o DDD do endereço
		/// </summary>
		public bool PermitirInformarTelefoneEmailEndereco
        {
			get { return m_PermitirInformarTelefoneEmailEndereco.GetBoolean(); }
			set { m_PermitirInformarTelefoneEmailEndereco.Value = value; }
		}


		/// <summary>
		/// DDD do cliente
		/// </summary>
		public string DddEnderecoFieldName
        {
			get { return m_DddEnderecoFieldName.GetString(); }
			set { m_DddEnderecoFieldName.Value = value; }
		}


		/// <summary>
		/// Telefone do cliente
		/// </summary>
		public string TelefoneEnderecoFieldName
        {
			get { return m_TelefoneEnderecoFieldName.GetString(); }
			set { m_TelefoneEnderecoFieldName.Value = value; }
		}


		/// <summary>
		/// E-mail do cliente 'endereco'
		/// </summary>
		public string EmailEnderecoFieldName
        {
			get { return m_EmailEnderecoFieldName.GetString(); }
			set { m_EmailEnderecoFieldName.Value = value; }
		}


		/// <summary>
		/// Campo para indicar se deve ser informado o Motivo da Desoneração quando algum ICMS for Desonerado
		/// </summary>
		public bool InformarDesoneracao
		{
			get { return m_InformarDesoneracao.GetBoolean(); }
			set { m_InformarDesoneracao.Value = value; }
		}


		/// <summary>
		/// Campo para indicar se o IPI deve ser enquadrado, caso contrário, informar não tributado
		/// </summary>
		public bool InformarEnquadramentoIPI
		{
			get { return m_InformarEnquadramentoIPI.GetBoolean(); }
			set { m_InformarEnquadramentoIPI.Value = value; }
		}
		
		
		/// <summary>
		/// Campo para informar se determinada nota terá um determinado local de retirada
		/// </summary>
		public bool InformarLocalRetirada
		{
			get { return m_InformarLocalRetirada.GetBoolean(); }
			set { m_InformarLocalRetirada.Value = value; }
		}


		/// <summary>
		/// ID da entidade utilizada como local de retirada
		/// </summary>
		public int EntidadeIdLocalRetirada
        {
			get { return m_EntidadeIdLocalRetirada.GetInt32(); }
			set { m_EntidadeIdLocalRetirada.Value = value; }
		}


		/// <summary>
		/// Campo para informar se determinada nota será de Vendas de Veículos Novos
		/// </summary>
		public bool InformarVendasVeiculosNovos
        {
			get { return m_InformarVendasVeiculosNovos.GetBoolean(); }
			set { m_InformarVendasVeiculosNovos.Value = value; }
		}


		/// <summary>
		/// Caminho para visualizar o XML da Nfe
		/// </summary>
		public string PathToViewXml
		{
			get { return m_PathToViewXml.GetString(); }
			set { m_PathToViewXml.Value = value; }
		}


		/// <summary>
		/// Campo para informar o Tipo de Emissão no momento de preenchimento do XML da ABNFe, TagTipo_EmissaoAB
		/// </summary>
		public bool InformarTipoDeEmissaoAbNfe
		{
			get { return m_InformarTipoDeEmissaoAbNfe.GetBool(); }
			set { m_InformarTipoDeEmissaoAbNfe.Value = value; }
		}


		/// <summary>
		/// Campo para informar se informar o Contador Autorizado será obrigatório
		/// </summary>
		public bool ContadorIdentificacaoFiscalAutorizado
		{
			get { return m_ContadorIdentificacaoFiscalAutorizado.GetBoolean(); }
			set { m_ContadorIdentificacaoFiscalAutorizado.Value = value; }
		}
		
		
		/// <summary>
		/// Cancelar/Inutilizar NF. no SAP 
		/// </summary>
		public bool CancelarInutilizarNfeNfceSap
		{
			get { return m_CancelarInutilizarNfeNfceSap.GetBoolean(); }
			set { m_CancelarInutilizarNfeNfceSap.Value = value; }
		}
		
		
		/// <summary>
		/// Alterar destino da operação das NF._e, NF._ce SAP
		/// </summary>
		public bool AlterarDestinoOperacaoNfeSap
		{
			get { return m_AlterarDestinoOperacaoNfeSap.GetBoolean(); }
			set { m_AlterarDestinoOperacaoNfeSap.Value = value; }
		}


		/// <summary>
		/// Desconsiderar Componentes do Kit ao gerar a NFe e o DANFe
		/// </summary>
		public bool DesconsiderarKitModeloNfe
		{
			get { return m_DesconsiderarKitModeloNfe.GetBoolean(); }
			set { m_DesconsiderarKitModeloNfe.Value = value; }
		}

		/// <summary>
		/// Habilitar o envio de e-mail with configurações do unit
		/// </summary>
		public bool MailEnabled
		{
			get { return m_MailEnabled.GetBoolean(); }
			set { m_MailEnabled.Value = value; }
		}


		/// <summary>
		/// Endereço do servidor SMTP se enviar e-mail com configurações do unit
		/// </summary>
		public string MailSmtpAddress
		{
			get { return m_MailSmtpAddress.GetString(); }
			set { m_MailSmtpAddress.Value = value; }
		}


		/// <summary>
		/// Porta do SMTP se enviar e-mail com configurações do unit
		/// </summary>
		public int MailSmtpPort
		{
			get { return m_MailSmtpPort.GetInt32(); }
			set { m_MailSmtpPort.Value = value; }
		}


		/// <summary>
		/// E-mail se e-mail com configurações do unit
		/// </summary>
		public string MailSmtpMail
		{
			get { return m_MailSmtpMail.GetString(); }
			set { m_MailSmtpMail.Value = value; }
		}


		/// <summary>
		/// Usar SSL do SMTP se e-mail com configurações do unit
		/// </summary>
		public bool MailSmtpSslEnabled
		{
			get { return m_MailSmtpSslEnabled.GetBoolean(); }
			set { m_MailSmtpSslEnabled.Value = value; }
		}


		/// <summary>
		/// Usuário do SMTP se enviar e-mail com configurações do unit
		/// </summary>
		public string MailSmtpUser
		{
			get { return m_MailSmtpUser.GetString(); }
			set { m_MailSmtpUser.Value = value; }
		}


		/// <summary>
		/// Senha do SMTP se enviar e-mail com configurações do unit
		/// </summary>
		public string MailSmtpPassword
		{
			get { return m_MailSmtpPassword.GetString(); }
			set { m_MailSmtpPassword.Value = value; }
		}


		/// <summary>
		/// E-mail com cópia oculta quando testando
		/// </summary>
		public string MailCco
		{
			get { return m_MailCco.GetString(); }
			set { m_MailCco.Value = value; }
		}


		/// <summary>
		/// E-mail de teste
		/// </summary>
		public string MailTestAddress
		{
			get { return m_MailTestAddress.GetString(); }
			set { m_MailTestAddress.Value = value; }
		}


		/// <summary>
		/// Gerar tag com valor do desconto Ipi de devolução?
		/// </summary>
		public bool GenerateTagDevolutionIpi
		{
			get { return m_GenerateTagDevolutionIpi.GetBoolean(); }
			set { m_GenerateTagDevolutionIpi.Value = value; }
		}


		/// <summary>
		/// Campo para indicar se será informado a quantidade de casas decimais padrão
		/// </summary>
		public bool UsarCasasDecimaisFixas
		{
			get { return m_UsarCasasDecimaisFixas.GetBoolean(); }
			set { m_UsarCasasDecimaisFixas.Value = value; }
		}


		/// <summary>
		/// Quantidade de casas decimais padrão para Quantidade
		/// </summary>
		public short CasasDecimaisParaQuantidade
        {
			get { return m_CasasDecimaisParaQuantidade.GetInt16(); }
			set { m_CasasDecimaisParaQuantidade.Value = value; }
		}


		/// <summary>
		/// Quantidade de casas decimais padrão para Preço
		/// </summary>
		public short CasasDecimaisParaPreco
		{
			get { return m_CasasDecimaisParaPreco.GetInt16(); }
			set { m_CasasDecimaisParaPreco.Value = value; }
		}

		/// <summary>
		/// Quantidade de casas decimais padrão para Total
		/// </summary>
		public short CasasDecimaisParaTotal
		{
			get { return m_CasasDecimaisParaTotal.GetInt16(); }
			set { m_CasasDecimaisParaTotal.Value = value; }
		}

		/// <summary>
		/// Campo para informar se o valor do será baseado no campo PriceAfVAt ou PriceBefDi
		/// </summary>
		public bool ConsiderarPrecoUnitarioSAP
		{
			get { return m_ConsiderarPrecoUnitarioSAP.GetBoolean(); }
			set { m_ConsiderarPrecoUnitarioSAP.Value = value; }
		}


		/// <summary>
		/// Campo para habilitar o uso da API da TaxOne
		/// </summary>
		public bool ApiEnabled
		{
			get { return m_ApiEnabled.GetBoolean(); }
			set { m_ApiEnabled.Value = value; }
		}


		/// <summary>
		/// Campo para CSRT (token)
		/// </summary>
		public string ApiToken
		{
			get { return m_ApiToken.GetString(); }
			set { m_ApiToken.Value = value; }
		}


		/// <summary>
		/// Campo para ID CSC (secret)
		/// </summary>
		public string ApiSecret
		{
			get { return m_ApiSecret.GetString(); }
			set { m_ApiSecret.Value = value; }
		}


		/// <summary>
		/// Se definido, será utilizado a url de teste da API TaxOne
		/// </summary>
		public bool ApiTestUrl
		{
			get { return m_ApiTestUrl.GetBool(); }
			set { m_ApiTestUrl.Value = value; }
		}


		/// <summary>
		/// Não realizar o escape das tags observacao dos itens
		/// </summary>
		public bool NaoRealizarEscapeObsItem
		{
			get { return m_NaoRealizarEscapeObsItem.GetBool(); }
			set { m_NaoRealizarEscapeObsItem.Value = value; }
		}


		/// <summary>
		/// Não gerar tag vTotTrib
		/// </summary>
		public bool NaoGerarTagvTotTrib
		{
			get { return m_NaoGerarTagvTotTrib.GetBool(); }
			set { m_NaoGerarTagvTotTrib.Value = value; }
		}


		/// <summary>
		/// Deve calcular valor do item?
		/// </summary>
		public bool DeveCalcularValorDoItem
		{
			get { return m_DeveCalcularValorDoItem.GetBool(); }
			set { m_DeveCalcularValorDoItem.Value = value; }
		}


		/// <summary>
		/// Não gerar rastreabilidade por serie? (Gera rastro por Lote)
		/// </summary>
		public bool NaoGerarRastreabilidadePorSerie
		{
			get { return m_NaoGerarRastreabilidadePorSerie.GetBool(); }
			set { m_NaoGerarRastreabilidadePorSerie.Value = value; }
		}


		/// <summary>
		/// Quantidade de consulta api
		/// </summary>
		public int QuantidadeDeConsultaApi
		{
			get { return m_QuantidadeDeConsultaApi.GetInt32(); }
			set { m_QuantidadeDeConsultaApi.Value = value; }
		}


		/// <summary>
		/// Tempo de espera da api em segundos
		/// </summary>
		public int ApiTempoDeEsperaEnSegundos
		{
			get { return m_ApiTempoDeEsperaEnSegundos.GetInt32(); }
			set { m_ApiTempoDeEsperaEnSegundos.Value = value; }
		}

		/// <summary>
		/// Irá utilizar o processamento sincrono da API
		/// </summary>
		public bool IndSinc
		{
			get { return m_IndSinc.GetBool(); }
			set { m_IndSinc.Value = value; }
		}

		/// <summary>
		/// Geracao de tag de pagamento e troco
		/// </summary>
		public bool CreateBatchTagProd
		{
			get { return m_CreateBatchTagProd.GetBoolean(); }
			set { m_CreateBatchTagProd.Value = value; }
		}

		/// <summary>
		/// Sandbox desativar cancelamento e inutilização
		/// </summary>
		public bool SandCancelForService
		{
			get { return m_SandCancelForService.GetBoolean(); }
			set { m_SandCancelForService.Value = value; }
		}

		/// <summary>
		/// Informar valor de ICMS FCP do Destinatário conforme definição da SEFAZ
		/// </summary>
		public bool InfVlIcmsFcpDestino
		{
			get { return m_InfVlIcmsFcpDestino.GetBoolean(); }
			set { m_InfVlIcmsFcpDestino.Value = value; }
		}

		/// <summary>
		/// Informar Valor de ICMS do Destinatário
		/// </summary>
		public bool InfVlIcmsDestino
		{
			get { return m_InfVlIcmsDestino.GetBoolean(); }
			set { m_InfVlIcmsDestino.Value = value; }
		}

		/// <summary>
		/// Informar Valor de ICMS da UF do Remetente
		/// </summary>
		public bool InfVlIcmsUfRemetente
		{
			get { return m_InfVlIcmsUfRemetente.GetBoolean(); }
			set { m_InfVlIcmsUfRemetente.Value = value; }
		}

		/// <summary>
		/// Preencher vICMSDeson com ICMS Desonerado se pStUfDest, pFcpUfDest, pIcmsUfDest e pIcmsInterPart tiverem sido preenchidos e vICMSUfDest igual a 0 
		/// </summary>
		public bool InfVlIcmsDesonerado
		{
			get { return m_InfVlIcmsDesonerado.GetBoolean(); }
			set { m_InfVlIcmsDesonerado.Value = value; }
		}

		/// <summary>
		/// Preencher vICMSDif com ICMS Diferimento se pStUfDest, pFcpUfDest, pIcmsUfDest, pIcmsInterPart tiverem sido preenchidos e vICMSUfDest igual a 0
		/// </summary>
		public bool InfVlIcmsDiferimento
		{
			get { return m_InfVlIcmsDiferimento.GetBoolean(); }
			set { m_InfVlIcmsDiferimento.Value = value; }
		}

		/// <summary>
		/// Informar Valor de ICMS FCP
		/// </summary>
		public bool InfVlIcmsFcp
		{
			get { return m_InfVlIcmsFcp.GetBoolean(); }
			set { m_InfVlIcmsFcp.Value = value; }
		}

		/// <summary>
		/// Preencher vFCPST com Valor FCP por substituição tributária se tiver sido preenchido
		/// </summary>
		public bool InfVlIcmsFcpSt
		{
			get { return m_InfVlIcmsFcpSt.GetBoolean(); }
			set { m_InfVlIcmsFcpSt.Value = value; }
		}

		/// <summary>
		/// Gerar TAG de cobrança quando for Notas Fiscais de compras
		/// </summary>
		public bool GenerateTagPagPurchases
		{
			get { return m_GenerateTagPagPurchases.GetBoolean(); }
			set { m_GenerateTagPagPurchases.Value = value; }
		}

		/// <summary>
		/// Valor do ICMS FCP da Destinatário conforme definição da SEFAZ
		/// </summary>
		public bool InfVlIcmsFcpLine
		{
			get { return m_InfVlIcmsFcpLine.GetBoolean(); }
			set { m_InfVlIcmsFcpLine.Value = value; }
		}

		/// <summary>
		/// Valor de ICMS FCP substituição tributária
		/// </summary>
		public bool InfVlIcmsFcpStLine
		{
			get { return m_InfVlIcmsFcpStLine.GetBoolean(); }
			set { m_InfVlIcmsFcpStLine.Value = value; }
		}

		/// <summary>
		/// Devolução de IPI
		/// </summary>
		public bool InfVlIpiDevolucao
		{
			get { return m_InfVlIpiDevolucao.GetBoolean(); }
			set { m_InfVlIpiDevolucao.Value = value; }
		}

		/// <summary>
		/// Solicitar cancelamento de de documento já cancelado na SEFAZ 
		/// </summary>
		public bool RequestCancelOfCanceledDoc
		{
			get { return m_RequestCancelOfCanceledDoc.GetBoolean(); }
			set { m_RequestCancelOfCanceledDoc.Value = value; }
		}

		/// <summary>
		/// Ratear desconto nos impostos retidos para notas fiscais de saída
		/// </summary>
		public bool CalcApportionmentTaxWithheld
		{
			get { return m_CalcApportionmentTaxWithheld.GetBoolean(); }
			set { m_CalcApportionmentTaxWithheld.Value = value; }
		}

		/// <summary>
		/// Habilitar Determinar CST - COFINS
		/// </summary>
		public bool ConsiderarNotaTecnica2018005
		{
			get { return m_ConsiderarNotaTecnica2018005.GetBoolean(); }
			set { m_ConsiderarNotaTecnica2018005.Value = value; }
		}

		/// <summary>
		/// Considerar o campo CodeBarCustomField conforme a Nota Técnica - Consultar Lote de item para Lote Futura na NFe
		/// </summary>
		public bool ConsiderarLoteNotaFutura
		{
			get { return m_ConsiderarLoteNotaFutura.GetBoolean(); }
			set { m_ConsiderarLoteNotaFutura.Value = value; }
		}

		/// <summary>
		/// Não atribuir o Número do Lote da Linha para o lote do item.
		/// </summary>
		public bool NaoAtribuirNumeroDoLote
		{
			get { return m_NaoAtribuirNumeroDoLote.GetBoolean(); }
			set { m_NaoAtribuirNumeroDoLote.Value = value; }
		}

		/// <summary>
		/// Não atribuir a Data de Validade do Lote da Linha para o lote do item.
		/// </summary>
		public bool NaoAtribuirValidadeDoLote
		{
			get { return m_NaoAtribuirValidadeDoLote.GetBoolean(); }
			set { m_NaoAtribuirValidadeDoLote.Value = value; }
		}

		/// <summary>
		/// Não atribuir a Quantidade do Lote da Linha para o lote do item.
		/// </summary>
		public bool NaoAtribuirQuantidadeDoLote
		{
			get { return m_NaoAtribuirQuantidadeDoLote.GetBoolean(); }
			set { m_NaoAtribuirQuantidadeDoLote.Value = value; }
		}

		/// <summary>
		/// Desabilitar Informa o valor do ICMS ST retido anteriormente em operações de venda para consumidor final    
		/// </summary>
		public bool InfIcmsStRetido
		{
			get { return m_InfIcmsStRetido.GetBoolean(); }
			set { m_InfIcmsStRetido.Value = value; }
		}

		/// <summary>
		/// Desabilitar Informações das Tags de Nota Fiscal Complemento em valor
		/// </summary>
		public bool InfTagsNfeComplementoValor
		{
			get { return m_InfTagsNfeComplementoValor.GetBoolean(); }
			set { m_InfTagsNfeComplementoValor.Value = value; }
		}
		
		/// <summary>
		/// Informar base de cálculo do ICMS ST retido
		/// </summary>
		public bool InfBcIcmsStRetido
		{
			get { return m_InfBcIcmsStRetido.GetBoolean(); }
			set { m_InfBcIcmsStRetido.Value = value; }
		}
		
		/// <summary>
		/// Desabilitar Envio de Data na Transmissão de NFCe 
		/// </summary>
		public bool NaoEnviarDataNfce
		{
			get { return m_NaoEnviarDataNfce.GetBoolean(); }
			set { m_NaoEnviarDataNfce.Value = value; }
		}
		
		/// <summary>
		/// Desabilitar considerar itens separados por unidade de medicao por linha.    
		/// </summary>
		public bool ConsiderarItensPorUnidadeLinha
		{
			get { return m_ConsiderarItensPorUnidadeLinha.GetBoolean(); }
			set { m_ConsiderarItensPorUnidadeLinha.Value = value; }
		}
		
		/// <summary>
		/// Habilitar não gerar tag de forma de pagamento na NFe    
		/// </summary>
		public bool NaoGerarTagDePagamentoNfe
		{
			get { return m_NaoGerarTagDePagamentoNfe.GetBoolean(); }
			set { m_NaoGerarTagDePagamentoNfe.Value = value; }
		}

		/// <summary>
		/// Desativar `Definir valor padrão do FCP ST Retido` 
		/// </summary>
		public bool DescCustomizadaFcpStRetido
		{
			get { return m_DescCustomizadaFcpStRetido.GetBoolean(); }
			set { m_DescCustomizadaFcpStRetido.Value = value; }
		}

		/// <summary>
		/// Habilitar Atribuir Data de Fabricação do Documento de Entrada do Item, para utilizar na Tag dfab em Rastreabilidade de Item  
		/// </summary>
		public bool AtribuirDataDeFabricacaoDoLote
		{
			get { return m_AtribuirDataDeFabricacaoDoLote.GetBoolean(); }
			set { m_AtribuirDataDeFabricacaoDoLote.Value = value; }
		}

		public void AtribuirDiretoriosPadroes()
        {
            TaxOne.DI.Entidades.Entidade entidade = ObtenhaEntidade();

            this.PathToSefazXml = ObtenhCaminhoPara(entidade, "xml");
            this.PathToDanfe = ObtenhCaminhoPara(entidade, "danfe");

            CriarDiretorioCasoNaoExistir(GetPathToDanfe(entidade));
            CriarDiretorioCasoNaoExistir(GetPathToSefazXml(entidade));
        }
    }
}
