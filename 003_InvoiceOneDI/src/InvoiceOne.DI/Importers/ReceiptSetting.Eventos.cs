/*
 * A persisted receipt configuration row: typed properties over column fields, plus handlers that
 * run around select, save and remove. Before save, a chain of validators throws on the first
 * inconsistent setting and normalizes some values (the IVA field prefix, NSU counters padded to 15
 * characters, a default wait time). After select, the child collections are loaded by EntityId.
 * After save, most of them are stamped with EntityId and saved, and user fields and fiscal models
 * removed from memory are deleted. Removal is refused while received documents reference EntityId,
 * and once it happens the child rows are deleted.
 */
using System;
using System.Linq;
using System.Data;
using System.Text;
using System.Collections.Generic;
using Nampula.DI;
using TaxOne.DI;
using TaxOne.DI.Entidades;
using TaxOne.Tipos;


namespace InvoiceOne.DI.Importers
{
    public partial class ReceiptSetting : TableAdapter
    {
        // Pode ser alterado manualmente
        #region Properties
        public int EntityId { 
            // Key of the entity this configuration belongs to. Child rows are loaded and saved by
            // it, and DocReceived rows reference it through CompanyId.
            get { return m_EntityId.GetInt32(); } 
            set { m_EntityId.Value = value; } 
        }

        public bool EmailEnabled
        {
            // Turns on the required-field checks in ValidateEmailFields.
            get { return m_EmailEnabled.GetBoolean(); }
            set { m_EmailEnabled.Value = value; }
        }

        public string EmailAdress { 
            get { return m_EmailAdress.GetString(); } 
            set { m_EmailAdress.Value = value; }
        }

        public string EmailPop3Adress
        {
            get { return m_EmailPop3Adress.GetString(); }
            set { m_EmailPop3Adress.Value = value; }
        }

       

        public bool EnableSSL { 
            get { return m_EnableSSL.GetBool(); } 
            set { m_EnableSSL.Value = value; } 
        }

        public int Port { 
            // Must be non-zero when EmailEnabled is set.
            get { return m_Port.GetInt32(); } 
            set { m_Port.Value = value; } 
        }

        public string EmailPop3User
        {
            get { return m_EmailPop3User.GetString(); }
            set { m_EmailPop3User.Value = value; }
        }

        public string EmailPop3Password
        {
            get { return m_EmailPop3Password.GetString(); }
            set { m_EmailPop3Password.Value = value; }
        }

        public string EmailAtachXmlPath
        {
            get { return m_EmailAtachXmlPath.GetString(); }
            set { m_EmailAtachXmlPath.Value = value; }
        }

        public string EmailAtachDanfePath
        {
            get { return m_EmailAtachDanfePath.GetString(); }
            set { m_EmailAtachDanfePath.Value = value; }
        }

        public bool FolderEnabled
        {
            // When set, ValidatePathImport needs FolderXmlPath or FolderXmlPathOutPut. It also
            // satisfies the e-mail rule that would otherwise need EmailAtachXmlPath.
            get { return m_FolderEnabled.GetBoolean(); }
            set { m_FolderEnabled.Value = value; }
        }

        public string FolderXmlPath { 
            get { return m_FolderXmlPath.GetString(); } 
            set { m_FolderXmlPath.Value = value; }
        }

        public string FolderXmlPathOutPut
        {
            get { return m_FolderXmlPathOutPut.GetString(); }
            set { m_FolderXmlPathOutPut.Value = value; }
        }

        public bool DocInEnabled { 
            get { return m_DocInEnabled.GetBoolean(); } 
            set { m_DocInEnabled.Value = value; } 
        }

        public int DocInDocTypeId { 
            get { return m_DocInDocTypeId.GetInt32(); } 
            set { m_DocInDocTypeId.Value = value; } 
        }

        public bool DocInDraft { 
            get { return m_DocInDraft.GetBoolean(); } 
            set { m_DocInDraft.Value = value; } 
        }

        public int DocInUsageId { 
            get { return m_DocInUsageId.GetInt32(); } 
            set { m_DocInUsageId.Value = value; } 
        }

        public string DocInWhsCode { 
            get { return m_DocInWhsCode.GetString(); } 
            set { m_DocInWhsCode.Value = value; } 
        }

        public bool DocInByCfopEnabled { 
            get { return m_DocInByCfopEnabled.GetBoolean(); } 
            set { m_DocInByCfopEnabled.Value = value; } 
        }

        public bool DocInUsageByItemSourceEnabled {
            get { return m_DocInUsageByItemSourceEnabled.GetBoolean(); }
            set { m_DocInUsageByItemSourceEnabled.Value = value; }
        }

        public bool DocInStoreBilltoAddress {
            get { return m_DocInStoreBilltoAddress.GetBoolean(); }
            set { m_DocInStoreBilltoAddress.Value = value; }
        }

        public bool DuplicateXml {
            // When set, DuplicateXmlEntityId must be positive at save.
            get { return m_DuplicateXml.GetBoolean(); }
            set { m_DuplicateXml.Value = value; }
        }

        public int DuplicateXmlEntityId {
            get { return m_DuplicateXmlEntityId.GetInt32(); }
            set { m_DuplicateXmlEntityId.Value = value; }
        }

       

        public bool DocUpdateIcmsStEnabled {
            get { return m_DocUpdateIcmsStEnabled.GetBoolean(); }
            set { m_DocUpdateIcmsStEnabled.Value = value; }
        }

        public bool PartialDelivey {
            get { return m_PartialDelivery.GetBoolean(); }
            set { m_PartialDelivery.Value = value; }
        }

        public bool PartialPrice { 
            get { return m_PartialPrice.GetBoolean(); } 
            set { m_PartialPrice.Value = value; } 
        }

        public decimal PartialPriceMinValue
        {
            get { return m_PartialPriceMinValue.GetDecimal(); }
            set { m_PartialPriceMinValue.Value = value; }
        }

        public decimal PartialPriceMaxValue
        {
            get { return m_PartialPriceMaxValue.GetDecimal(); }
            set { m_PartialPriceMaxValue.Value = value; }
        }

        public bool PartnerUpdate { 
            get { return m_PartnerUpdate.GetBoolean(); } 
            set { m_PartnerUpdate.Value = value; } 
        }

        public bool PartnerUpdateFiscalIds { 
            get { return m_PartnerUpdateFiscalIds.GetBoolean(); } 
            set { m_PartnerUpdateFiscalIds.Value = value; } 
        }

        public bool PartnerUpdateAddress { 
            get { return m_PartnerUpdateAddress.GetBoolean(); } 
            set { m_PartnerUpdateAddress.Value = value; } 
        }

        public bool PartnerUpdateNameAndPhone { 
            get { return m_PartnerUpdateNameAndPhone.GetBoolean(); } 
            set { m_PartnerUpdateNameAndPhone.Value = value; } 
        }

        public bool ItemUpdate
        {
            get { return m_ItemUpdate.GetBoolean(); }
            set { m_ItemUpdate.Value = value; }
        }

        public bool ItemUpdateDescriptionItem
        {
            get { return m_ItemUpdateDescriptionItem.GetBoolean(); }
            set { m_ItemUpdateDescriptionItem.Value = value; }
        }

        public bool ItemUpdateCatalogPartner
        {
            get { return m_ItemUpdateCatalogPartner.GetBoolean(); }
            set { m_ItemUpdateCatalogPartner.Value = value; }
        }

        public bool ItemUpdateSuppCatNumItem
        {
            get { return m_ItemUpdateSuppCatNumItem.GetBoolean(); }
            set { m_ItemUpdateSuppCatNumItem.Value = value; }
        }

        public bool ItemUpdateCodeBars
        {
            get { return m_ItemUpdateCodeBars.GetBoolean(); }
            set { m_ItemUpdateCodeBars.Value = value; }
        }

        public bool ItemUpdateNcmCode
        {
            get { return m_ItemUpdateNcmCode.GetBoolean(); }
            set { m_ItemUpdateNcmCode.Value = value; }
        }

        public bool SaveIva { 
            get { return m_SaveIva.GetBoolean(); } 
            set { m_SaveIva.Value = value; } 
        }

        public string IvaFieldName { 
            // ValidateIva adds the "U_" prefix on every save when the name does not already start
            // with it.
            get { return m_IvaFieldName.GetString(); } 
            set { m_IvaFieldName.Value = value; } 
        }

        public bool BindPurchaseOrder { 
            // Master switch for automatic base-document binding during import. When false,
            // TryAddBaseLineByIfNeeded only logs and returns.
            get { return m_BindPurchaseOrder.GetBoolean(); } 
            set { m_BindPurchaseOrder.Value = value; } 
        }

        public bool BindPurchaseOrderByDocNum { 
            // With this on, the import tries xPed as a DocEntry and then as a DocNum of the base
            // document.
            get { return m_BindPurchaseOrderByDocNum.GetBoolean(); } 
            set { m_BindPurchaseOrderByDocNum.Value = value; } 
        }

        public bool BindPurchaseOrderByNumAtCard { 
            // With this on, the import matches xPed against NumAtCard with dots removed.
            get { return m_BindPurchaseOrderByNumAtCard.GetBoolean(); } 
            set { m_BindPurchaseOrderByNumAtCard.Value = value; } 
        }

        public string ItemCode { 
            get { return m_ItemCode.GetString(); } 
            set { m_ItemCode.Value = value; } 
        }

        public string ItemName { 
            get { return m_ItemName.GetString(); } 
            set { m_ItemName.Value = value; } 
        }

        public string ItemPedagioCode { 
            get { return m_ItemPedagioCode.GetString(); } 
            set { m_ItemPedagioCode.Value = value; } 
        }

        public string ItemPedagioName { 
            get { return m_ItemPedagioName.GetString(); } 
            set { m_ItemPedagioName.Value = value; } 
        }

        #endregion
        #region Events
        private void ReceiptSettingOnBeforeRemove(object sender, TableAdapterEventArgs e)
        {
            // Refuses removal while any DocReceived row has CompanyId equal to this EntityId.
            if (DBInvOne.GetAll<DocReceived>(new KeyValuePair<string, object>(DocReceived.FieldsName.CompanyId, EntityId)).Any())
                throw new Exception("Configuração com documentos recebidos não pode ser removida!");
        }

        private void ReceiptSettingOnAfterRemove(object Sender, TableAdapterEventArgs e)
        {
            // Each child list is marked Delete before SaveLines, so saving removes its rows.
            Cfops.SetState(eState.Delete);
            SaveLines(Cfops);

            TaxSettings.SetState(eState.Delete);
            SaveLines(TaxSettings);

            Usages.SetState(eState.Delete);
            SaveLines(Usages);

            ListsOfFoundBy.SetState(eState.Delete);
            SaveLines(ListsOfFoundBy);

            UserFields.SetState(eState.Delete);
            SaveLines(UserFields);

            ModelosFiscais.SetState(eState.Delete);
            SaveLines(ModelosFiscais);

            ModelosFiscaisParaCst.SetState(eState.Delete);
            SaveLines(ModelosFiscaisParaCst);

            ModelosHabilitados.SetState(eState.Delete);
            SaveLines(ModelosHabilitados);
        }

        private void ReceiptSetting_OnBeforeSave(object Sender, TableAdapterEventArgs e)
        {
          // Validators run in this fixed order, and the first that throws aborts the save. Several
          // of them also change values before the row is written (IvaFieldName, CodigoNsu,
          // CodigoNsuCte, UltimoNsuAdn, TempoDeEsperaConsultaExterna).
          ValidateIva();
          ValidateEmailFields();
          ValidatePathImport();
          ValidateSearchBy();
          ValidateTagCte();
          ValidateDfe();
          ValidateXmlPdfPath();
            ValidateNfsePath();
            ValidateDfeCte();
            ValidateUserFieldIe();
            ValidarDuplicidadePorEntidade();
            ValidarApiNfse();
            ValidateDfeAdn();
            ValidateNfseConfig();
            ValidarProvedorExterno();
        }

        private void ValidateNfseConfig() {
            // Each enabled NFS-e direction needs its document type id; IsZeroOrNull treats zero or
            // null as missing.
            if (DocNfseOutputEnabled && DocOutputDocTypeNfseId.IsZeroOrNull())
                throw new Exception("Documento de Markintg de Saída não selecionado para inclusão do documento no SAP.");

            if (DocNfseInputEnabled && DocInputDocTypeNfseId.IsZeroOrNull())
                throw new Exception("Documento de Markintg de Entrada não selecionado para inclusão do documento no SAP.");
        }
        private void ValidarProvedorExterno() {
            // Checked only when an external provider is chosen. The test or production URL is
            // required according to HabilitarProvedorExternoTeste, then the token, secret and
            // directory. A non-positive wait time is replaced with 60 instead of failing.
            if (ProvedorExternoEnum == Processes.ProvedorExternoEnum.Nenhum)
                return;

            if (!HabilitarProvedorExternoTeste && string.IsNullOrEmpty(UrlDeProducaoDoProvedorExterno))
                throw new Exception("URL de Produção do Provedor Externo deve ser Informada.");

            if (HabilitarProvedorExternoTeste && string.IsNullOrEmpty(UrlDeTesteDoProvedorExterno))
                throw new Exception("URL de Teste do Provedor Externo deve ser Informada.");

            if (string.IsNullOrEmpty(TokenDoProvedorExterno))
                throw new Exception("Token do Provedor Externo deve ser Informada.");

            if (string.IsNullOrEmpty(SecretDoProvedorExterno))
                throw new Exception("Secret do Provedor Externo deve ser Informada.");

            if (string.IsNullOrEmpty(DiretorioProvedorExterno))
                throw new Exception("Diretório do Provedor Externo deve ser Informada.");

            if(TempoDeEsperaConsultaExterna <=0)
                TempoDeEsperaConsultaExterna = 60;
        }

        private void ValidatePathImport()
        {
            // Folder import fails only when both the input and the output path are empty.
            if((string.IsNullOrEmpty(FolderXmlPath) && string.IsNullOrEmpty(FolderXmlPathOutPut)) && FolderEnabled)
                throw new Exception("Para importação de xml por pasta, é preciso informar o caminho em que o sistema deve recepcione os arquivos.");
        }

        private void ValidateDfeAdn()
        {
            // When ADN capture is on, the environment must be non-zero. UltimoNsuAdn is
            // left-padded with zeros to 15 characters, so "123" becomes "000000000000123", while
            // longer values stay as they are.
            if (!HabilitarNftsAdn)
                return;

            if (AmbienteAdnNfse == 0)
                throw new Exception("Ambiente de captura via ADN deve ser informado.");

            // Importante para ordenar em UltimoNsu
            UltimoNsuAdn = UltimoNsuAdn.PadLeft(15, '0');
        }

        private void ValidarApiNfse()
        {
            // NFTS needs a token, and a path whenever SalvarXmlNfseApi is set.
            if (!HabilitarNfts)
                return;

            if (string.IsNullOrEmpty(TokenNfts))
                throw new Exception("Token NFTS deve ser informado.");

            if (SalvarXmlNfseApi && string.IsNullOrEmpty(CaminhoXmlNfseApi))
                throw new Exception("Caminho do XML NFS-e deve ser informado.");
        }

        private void ValidarDuplicidadePorEntidade()
        {
            if (!DuplicateXml) return;

            if (DuplicateXmlEntityId <= 0)
                throw new Exception("Empresa onde o arquivo recebido deve ser incluído deve ser informada.");
        }

        private void ValidateUserFieldIe() {
            // When partner addresses are identified by IE, the entity's company database must have
            // U_TX_IE in CRD1. The check is skipped when the entity or its CompanyDb is not found.
            if (!IdentificarEnderecoPnPorIe)
                return;

            Entidade entidade = DBTaxOne.GetByKey<Entidade>(EntityId, "Entidade");

            if (string.IsNullOrEmpty(entidade?.CompanyDb))
                return;

            if (!Connection.Instance.ExistsColumn(entidade.CompanyDb, "CRD1", "U_TX_IE"))
                throw new Exception("Campo de usuário U_TX_IE não encontrado na tabela CRD1\nAcesse o Cadastro de Entidades e clique em Criar Campos.");
        }

        private void ValidateDfe()
        {
            // SEFAZ capture needs a non-zero environment and layout version.
            if (!SefazEnabled)
                return;

            if (AmbienteDfeSefaz == 0)
                throw new Exception("Ambiente de captura via SEFAZ deve ser informado.");

            if (VersaoDfeSefaz == 0)
                throw new Exception("Versão do Layout de captura via SEFAZ deve ser informado.");

            // Importante para ordenar em UltimoNsu
            CodigoNsu = CodigoNsu.PadLeft(15, '0');
        }

        private void ValidateXmlPdfPath()
        {
            // Archiving PDF or XML by NSU each needs its matching path.
            if (!ArquivarPdfNsu && !ArquivarXmlNsu)
                return;

            if (ArquivarPdfNsu && string.IsNullOrEmpty(ArquivoPdfNsuPath))
                throw new Exception("Caminho para cópia do PDF deve ser informado.");

            if (ArquivarXmlNsu && string.IsNullOrEmpty(ArquivoXmlNsuPath))
                throw new Exception("Caminho para cópia do XML deve ser informado.");

            // Importante para ordenar em UltimoNsu
            CodigoNsu = CodigoNsu.PadLeft(15, '0');
        }

        private void ValidateDfeCte()
        {
            // Same rules as ValidateDfe, applied to the CT-e environment, version and
            // CodigoNsuCte.
            if (!SefazCteEnabled)
                return;

            if (AmbienteCteDaSefaz == 0)
                throw new Exception("Ambiente de captura via SEFAZ para CT-e deve ser informado.");

            if (VersaoCteDfeSefaz == 0)
                throw new Exception("Versão do Layout de captura para CT-e via SEFAZ deve ser informado.");

            // Importante para ordenar em UltimoNsu
            CodigoNsuCte = CodigoNsuCte.PadLeft(15, '0');
        }

        private void ValidateNfsePath()
        {
            // Each enabled NFS-e folder direction needs its directory.
            if (FolderNfseOutputEnabled && string.IsNullOrEmpty(FolderXmlNfsePathOutPut))
                throw new Exception("O diretório da pasta da NFS-e saída deve ser informado");

            if (FolderNfseInputEnabled && string.IsNullOrEmpty(FolderXmlNfsePathEntry))
                throw new Exception("O diretório da pasta da NFS-e entrada deve ser informado");
        }

        private void ValidateTagCte()
        {
            if (PreencherTagCte && string.IsNullOrEmpty(TagCte))
                throw new Exception("Tag para CT-e não pode ser vazio.");
        }

        private void ValidateSearchBy()
        {
            // With advanced product search, each direction must keep at least one enabled search
            // method.
            if (!ProductFoundByAdvanced)
                return;

            CheckIfAllFoundByIsDiable(InOrOutEnum.Entrada, "Entrada");
            CheckIfAllFoundByIsDiable(InOrOutEnum.Saida, "Saída");
        }

        private void CheckIfAllFoundByIsDiable(InOrOutEnum inOrOut, string inOrOutDescription)
        {
            List<ReceiptSettingProductFoundBy> listsOfFoundBy = ListsOfFoundBy.Where(c => c.InOrOutEnum == inOrOut).ToList();
            // TrueForAll returns true on an empty list, so a direction with no search entries at
            // all also fails.
            bool isAllDisable = listsOfFoundBy.TrueForAll(c => c.Enabled == false);
            if (isAllDisable)
                throw new Exception($"Todos os métodos de pesquisas de {inOrOutDescription} estão desabilatados, deve haver ao menos um habilitado.");
        }

        private void ValidateEmailFields()
        {
            // These checks apply only with EmailEnabled, in this order. The last one fails when
            // NFS-e by e-mail is on and either NFS-e folder direction is disabled.
            if (EmailEnabled)
            {
                if (string.IsNullOrEmpty(EmailAdress))
               		throw new Exception("E-mail não pode ser vazio.");

                if (string.IsNullOrEmpty(EmailPop3Adress))
                    throw new Exception("Endereço POP3 não pode ser vazio.");

                if (Port == 0)
                    throw new Exception("Porta não pode ser 0.");

                if (string.IsNullOrEmpty(EmailPop3User))
                    throw new Exception("Usuário não pode ser vazio.");

                if (string.IsNullOrEmpty(EmailPop3Password))
                    throw new Exception("Senha não pode ser vazio.");

                if (ImportarNFSeViaEmail && string.IsNullOrEmpty(FolderXmlNfsePathEntry))
                    throw new Exception("Informar um diretório na aba NFSe para processar o XML recebido");

                if (string.IsNullOrEmpty(EmailAtachXmlPath) && !FolderEnabled)
                    throw new Exception("Para importação de Email é necessário preencher a pasta de XML ou habilitar a importação por pasta.");

                if (ImportarNFSeViaEmail && !FolderNfseOutputEnabled || ImportarNFSeViaEmail && !FolderNfseInputEnabled)
                    throw new Exception("Para importação da Nfse por e-mail, é necessário a configuração da importação por pasta na aba 'Nfse'");
            }
            // The API REST path check runs whether or not e-mail is enabled.
            if (SalvarXmlApiRest && string.IsNullOrEmpty(CaminhoDoXmlApiRest))
                throw new Exception("Caminho do XML API Rest não pode ser vazio.");
        }

        private void ValidateIva()
        {
            // The field name is required only with SaveIva. The prefix below is added on every
            // save, so an empty name becomes "U_".
            if (SaveIva)
            {
                if (string.IsNullOrEmpty(IvaFieldName))
                    throw new Exception("Favor preencher o campo de usuário para salvar o IVA.");
            }

            if (!IvaFieldName.StartsWith("U_"))
                IvaFieldName = "U_" + IvaFieldName;
        }
        
        private void ReceiptSetting_OnAfterSelect(object sender, TableAdapterEventArgs e)
        {
            // Each child collection is loaded from the DBInvOne store by this row's EntityId.
            Cfops = DBInvOne.GetAll<ReceiptSettingCfop>(new KeyValuePair<string, object>(ReceiptSettingCfop.FieldsName.EntityId, EntityId));

            TaxSettings = DBInvOne.GetAll<TaxReceiptSetting>(new KeyValuePair<string, object>(TaxReceiptSetting.FieldsName.EntityId, EntityId));

            Usages = DBInvOne.GetAll<ReceiptSettingUsage>(new KeyValuePair<string, object>(ReceiptSettingUsage.FieldsName.EntityId, EntityId));

            ListsOfFoundBy = DBInvOne.GetAll<ReceiptSettingProductFoundBy>(new KeyValuePair<string, object>(ReceiptSettingProductFoundBy.FieldsName.EntityId, EntityId));

            UserFields = DBInvOne.GetAll<ReceiptSettingUserField>(new KeyValuePair<string, object>(ReceiptSettingUserField.FieldsName.EntityId, EntityId));

            ModelosFiscais = DBInvOne.GetAll<ReceiptSettingModel>(new KeyValuePair<string, object>(ReceiptSettingModel.FieldsName.EntityId, EntityId));

            ModelosFiscaisParaCst = DBInvOne.GetAll<ReceiptSettingModelCstXml>(new KeyValuePair<string, object>(ReceiptSettingModelCstXml.FieldsName.EntityId, EntityId));
            
            ModelosHabilitados = DBInvOne.GetAll<ModeloDocumentoDfe>(new KeyValuePair<string, object>(ModeloDocumentoDfe.FieldsName.EntityId, EntityId));

            // When no CST model rows exist, a default row with ModelXml "55" and description
            // "NF-e" is added to the in-memory list.
            if (!ModelosFiscaisParaCst.Any())
                ModelosFiscaisParaCst.Add(new ReceiptSettingModelCstXml { EntityId = EntityId,  ModelXml = "55", DescModelXml = "NF-e" });
        }


        private void ReceiptSetting_OnAfterSave(object sender, TableAdapterEventArgs e)
        {
            // The two paths are compared with an exact, case-sensitive Equals.
            if (!string.IsNullOrEmpty(FolderXmlPath) && !string.IsNullOrEmpty(EmailAtachXmlPath))
                if (FolderXmlPath.Equals(EmailAtachXmlPath))
                    throw new Exception("Diretório de importação por e-mail não deve ser o mesmo de importação por pasta!");

            // Stamping EntityId gives children added to a new row the row's key before they are
            // saved.
            Cfops.ForEach(c => c.EntityId = EntityId);
            TaxSettings.ForEach(c => c.EntityId = EntityId);
            Usages.ForEach(c => c.EntityId = EntityId);
            ListsOfFoundBy.ForEach(c => c.EntityId = EntityId);

            RemoverOsQueNaoExiste();

            UserFields.ForEach(c => c.EntityId = EntityId);
            ModelosFiscais.ForEach(c => c.EntityId = EntityId);
            ModelosFiscaisParaCst.ForEach(c => c.EntityId = EntityId);

            SaveLines(Cfops);
            SaveLines(TaxSettings);
            SaveLines(Usages);
            SaveLines(ListsOfFoundBy);
            SaveLines(UserFields);
            SaveLines(ModelosFiscais);
            SaveLines(ModelosFiscaisParaCst);
        }

        private void RemoverOsQueNaoExiste()
        {
            // Reads the stored user fields and fiscal models for EntityId and deletes those whose
            // Id is no longer in the in-memory lists. The other child lists are not pruned here.
            var itensBase = DBInvOne.GetAll<ReceiptSettingUserField>(new KeyValuePair<string, object>(ReceiptSettingUserField.FieldsName.EntityId, EntityId));
            var modelosBase = DBInvOne.GetAll<ReceiptSettingModel>(new KeyValuePair<string, object>(ReceiptSettingModel.FieldsName.EntityId, EntityId));

            var deletedItems = itensBase.Where(tempo => UserFields.All(c => c.Id != tempo.Id)).ToList();
            var deletedModels = modelosBase.Where(tempo => ModelosFiscais.All(c => c.Id != tempo.Id)).ToList();

            deletedItems.SetState(eState.Delete);
            deletedModels.SetState(eState.Delete);

            SaveLines(deletedItems);
            SaveLines(deletedModels);
        }
        #endregion
        #region CopyBy

        public ReceiptSetting(ReceiptSetting pReceiptSetting) : this()
        {
            // Copies the row's own fields with CopyBy, then adds new child objects built from the
            // source's Cfops, Usages, ListsOfFoundBy, UserFields, ModelosFiscais and
            // ModelosFiscaisParaCst.
            CopyBy(pReceiptSetting);

            pReceiptSetting.Cfops.ForEach(c => Cfops.Add(new ReceiptSettingCfop(c)));
            pReceiptSetting.Usages.ForEach(c => Usages.Add(new ReceiptSettingUsage(c)));
            pReceiptSetting.ListsOfFoundBy.ForEach(c => ListsOfFoundBy.Add(new ReceiptSettingProductFoundBy(c)));
            pReceiptSetting.UserFields.ForEach(c => UserFields.Add(new ReceiptSettingUserField(c)));
            pReceiptSetting.ModelosFiscais.ForEach(c => ModelosFiscais.Add(new ReceiptSettingModel(c)));
            pReceiptSetting.ModelosFiscaisParaCst.ForEach(c => ModelosFiscaisParaCst.Add(new ReceiptSettingModelCstXml(c)));
        }

        #endregion
    }
}
