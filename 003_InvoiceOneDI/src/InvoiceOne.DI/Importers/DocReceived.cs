using InvoiceOne.DI.Settings;
using TaxOne.Tipos;
using Nampula.DI;
using InvoiceOne.DI.Importers.Xmls;
using System;

namespace InvoiceOne.DI.Importers
{
    /// <summary>
    /// Every column-backed property stores its value in a TableAdapterField and keeps no C#
    /// variable of its own. The field's Value is therefore the only copy of the data. The enum
    /// properties and InOrOut only convert what those fields hold.
    /// </summary>
    public class DocReceived : TableAdapter
    {
        #region Constants

        /// <summary>
        /// TableName is passed to the base constructor, so changing it retargets every DocReceived
        /// instance to another table.
        /// </summary>
        public struct Definition
        {
            public static readonly string TableName = "DocReceived";
        }

        /// <summary>
        /// Column identifiers, given as the first argument of each TableAdapterField below. Here
        /// every string equals its member name. Renaming a member without its string leaves the
        /// column name unchanged, and changing a string alone changes the column name.
        /// </summary>
        public struct FieldsName
        {
            public static readonly string Id = "Id";
            public static readonly string KeyNfe = "KeyNfe";
            public static readonly string IeDest = "IeDest";
            public static readonly string CompanyId = "CompanyId";
            public static readonly string ImportSourceId = "ImportSourceId";
            public static readonly string DateAdd = "DateAdd";
            public static readonly string DateReceived = "DateReceived";
            public static readonly string DocDateReceived = "DocDateReceived";
            public static readonly string DocTypeId = "DocTypeId";
            public static readonly string DocEntry = "DocEntry";
            public static readonly string DocNum = "DocNum";
            public static readonly string Serial = "Serial";
            public static readonly string Serie = "Serie";
            public static readonly string IsDraft = "IsDraft";
            public static readonly string TaxId = "TaxId";
            public static readonly string CardCode = "CardCode";
            public static readonly string CardName = "CardName";
            public static readonly string DocTotal = "DocTotal";
            public static readonly string StatusId = "StatusId";
            public static readonly string ProtocolNumber = "ProtocolNumber";
            public static readonly string XmlFile = "XmlFile";
            public static readonly string EnvironmentId = "EnvironmentId";
            public static readonly string Comments = "Comments";
            public static readonly string SefazId = "SefazId";
            public static readonly string IsOutput = "IsOutput";
            public static readonly string XmlTypeId = "XmlTypeId";
            public static readonly string ImportOrExport = "ImportOrExport";
            public static readonly string CodeCte = "CodeCte";
            public static readonly string DocReferencedId = "DocReferencedId";
            public static readonly string IbgeCode = "IbgeCode";
            public static readonly string IbgeCodeMuniIni = "IbgeCodeMuniIni";
            public static readonly string IbgeCodeMuniFim = "IbgeCodeMuniFim";
            /// <summary>
            /// Modelo is a text column of 10 characters, not a number. Values such as codes with
            /// leading zeros are therefore kept exactly as assigned.
            /// </summary>
            public static readonly string Modelo = "Modelo";
            public static readonly string PayToCode = "PayToCode";
            public static readonly string IncludeDocument = "IncludeDocument";
            /// <summary>
            /// DocInseridoPorLote and CompanyUpdate are boolean columns. Their labels in
            /// FieldsDescription repeat these names unchanged.
            /// </summary>
            public static readonly string DocInseridoPorLote = "DocInseridoPorLote";
            public static readonly string CompanyUpdate = "CompanyUpdate";
            public static readonly string IsDocDate = "IsDocDate";
            public static readonly string XmlFileNfse = "XmlFileNfse";
            public static readonly string ProtocoloNfse = "ProtocoloNfse";
            public static readonly string IdentificadorNfse = "IdentificadorNfse";
            public static readonly string ServicoTomadoId = "ServicoTomadoId";
            public static readonly string ParceiroXml = "ParceiroXml";
            public static readonly string NomeParceiroXml = "NomeParceiroXml";
            public static readonly string CodigoLayout = "CodigoLayout";
            public static readonly string CodigoNsu = "CodigoNsu";
            public static readonly string VolPesoL = "VolPesoL";
            public static readonly string VolPesoB = "VolPesoB";
            public static readonly string IeParceiroXml = "IeParceiroXml";
            public static readonly string NatOp = "NatOp";
            public static readonly string EndEntidadeXml = "EndEntidadeXml";
            public static readonly string LocalPrestacaoNfse = "LocalPrestacaoNfse";
            public static readonly string DataDeLancamentoSap = "DataDeLancamentoSap";
            public static readonly string UsuarioLancamentoSap = "UsuarioLancamentoSap";
            public static readonly string StatusRestricao = "StatusRestricao";
            public static readonly string TipoRestricao = "TipoRestricao";
            public static readonly string DocDiEmiPropria = "DocDiEmiPropria";
            public static readonly string DocEventoId = "DocEventoId";
            public static readonly string IntegracaoId = "IntegracaoId";
            public static readonly string StatusIntegracaoId = "StatusIntegracaoId";
            public static readonly string OcorrenciaId = "OcorrenciaId";
            public static readonly string PerfilParceiro = "PerfilParceiro";
            public static readonly string DataDeVencimento = "DataDeVencimento";
            public static readonly string Cfop = "Cfop";
            public static readonly string ModalidadeFrete = "ModalidadeFrete";
            public static readonly string ValorFrete = "ValorFrete";
            public static readonly string Transportadora = "Transportadora";
            public static readonly string CnpjCpfTransportadora = "CnpjCpfTransportadora";
            public static readonly string EnvioConfirmacaoAuto = "EnvioConfirmacaoAuto";
            public static readonly string UFEmitente = "UFEmitente";
            public static readonly string StatusUploadDfeCloud = "StatusUploadDfeCloud";
            /// <summary>
            /// BaseDocIntegration, TipoDocBase and DocBaseEntry are plain integer columns with no
            /// enum wrapper in this class.
            /// </summary>
            public static readonly string BaseDocIntegration = "BaseDocIntegration";
            public static readonly string TipoDocBase = "TipoDocBase";
            public static readonly string DocBaseEntry = "DocBaseEntry";
            public static readonly string NomeTomadorCte = "NomeTomadorCte";
            public static readonly string EnderecoTomadorCte = "EnderecoTomadorCte";
            public static readonly string ValorCargaAverbacaoCte = "ValorCargaAverbacaoCte";
        }

        /// <summary>
        /// Display labels in Portuguese, given as the second argument of each TableAdapterField.
        /// Entries are matched to columns by member name, not by position. That is why DocNum and
        /// DocEntry can appear here in the opposite order from FieldsName with no effect.
        /// </summary>
        public struct FieldsDescription
        {
            public static readonly string Id = "Id";
            public static readonly string KeyNfe = "Chave do Documento";
            public static readonly string IeDest = "IE Destinatário/Emitente";
            public static readonly string CompanyId = "Empresa";
            public static readonly string ImportSourceId = "Origem de Importação";
            public static readonly string DateAdd = "Data de Criação";
            /// <summary>
            /// DateReceived carries the label for the document date, and DocDateReceived (next
            /// line) carries the label for the receipt date. Code that picks one of them by its
            /// label should check which column it actually gets.
            /// </summary>
            public static readonly string DateReceived = "Data do Documento";
            public static readonly string DocDateReceived = "Data de Recebimento";
            public static readonly string DocTypeId = "Documento";
            public static readonly string DocNum = "N° do Documento";
            public static readonly string DocEntry = "Nº Interno";
            public static readonly string Serial = "Nº da Nota (Serial)";
            public static readonly string Serie = "Série";
            public static readonly string IsDraft = "Rascunho";
            public static readonly string TaxId = "CNPJ/CPF Parceiro";
            public static readonly string CardCode = "Código do Parceiro";
            public static readonly string CardName = "Nome do Parceiro";
            public static readonly string DocTotal = "Total do Documento";
            public static readonly string StatusId = "Situação do Documento";
            public static readonly string ProtocolNumber = "Nº do Protocolo";
            public static readonly string XmlFile = "Arquico Xml";
            public static readonly string EnvironmentId = "Ambiente";
            public static readonly string Comments = "Notas";
            public static readonly string SefazId = "Status Sefaz";
            public static readonly string IsOutput = "Doc. saida";
            public static readonly string XmlTypeId = "Modelo do Xml";
            public static readonly string ImportOrExport = "Importação / Exportação";
            public static readonly string CodeCte = "CT-e";
            public static readonly string DocReferencedId = "Doc. Ref.";
            public static readonly string IbgeCode = "Código Ibge";
            public static readonly string IbgeCodeMuniIni = "Código Ibge Início";
            public static readonly string IbgeCodeMuniFim = "Código Ibge Fim";
            public static readonly string Modelo = "Modelo";
            public static readonly string PayToCode = "Código de Pagamento";
            public static readonly string IncludeDocument = "Incluir Automático";
            /// <summary>
            /// Like CompanyUpdate, EnvioConfirmacaoAuto and BaseDocIntegration below, this label is
            /// just the column name repeated, not a translated description.
            /// </summary>
            public static readonly string DocInseridoPorLote = "DocInseridoPorLote";
            public static readonly string CompanyUpdate = "CompanyUpdate";
            /// <summary>
            /// IsDocDate is a boolean column even though its label names an emission date. It holds
            /// a flag, not a date.
            /// </summary>
            public static readonly string IsDocDate = "Data de Emissão";
            public static readonly string XmlFileNfse = "Xml NFS-e";
            public static readonly string ProtocoloNfse = "Protocolo";
            public static readonly string IdentificadorNfse = "Identificador";
            public static readonly string ServicoTomadoId = "Código Serviço Tomado";
            public static readonly string ParceiroXml = "CNPJ/CPF Parceiro do Xml";
            public static readonly string NomeParceiroXml = "Nome do Parceiro Xml";
            public static readonly string CodigoLayout = "Cód. Layout de Importação";
            public static readonly string CodigoNsu = "Código NSU";
            public static readonly string VolPesoL = "Peso Liquido";
            public static readonly string VolPesoB = "Peso Bruto";
            public static readonly string IeParceiroXml = "I.E Parceiro Xml";
            public static readonly string NatOp = "Natureza operação (XML)";
            public static readonly string EndEntidadeXml = "Endereco Entidade (XML)";
            public static readonly string LocalPrestacaoNfse = "Local de Prestação (NFSe)";
            public static readonly string DataDeLancamentoSap = "Data de Lançamento do SAP";
            public static readonly string UsuarioLancamentoSap = "Usuário Lançamento SAP";
            public static readonly string StatusRestricao = "Restrição do Documento";
            public static readonly string TipoRestricao = "Tipo Restrição";
            public static readonly string DocDiEmiPropria = "Documento de DI Emissão Própria";
            public static readonly string DocEventoId = "Enviar Evento";
            public static readonly string IntegracaoId = "Código da Integração";
            public static readonly string StatusIntegracaoId = "Status da Integração (Provedor Externo)";
            public static readonly string OcorrenciaId = "Ocorrência";
            public static readonly string PerfilParceiro = "Perfil Parceiro";
            public static readonly string DataDeVencimento = "Data de Vencimento";
            public static readonly string Cfop = "CFOP";
            public static readonly string ModalidadeFrete = "Modalidade Frete";
            public static readonly string ValorFrete = "Valor Frete";
            public static readonly string Transportadora = "Transportadora";
            public static readonly string CnpjCpfTransportadora = "CNPJ/CPF Transportadora";
            public static readonly string EnvioConfirmacaoAuto = "EnvioConfirmacaoAuto";
            public static readonly string UFEmitente = "Uf Emitente";
            public static readonly string StatusUploadDfeCloud = "Status Upload DFe Cloud";
            public static readonly string BaseDocIntegration = "BaseDocIntegration";
            public static readonly string TipoDocBase = "Tipo Doc. Base";
            public static readonly string DocBaseEntry = "Num. Doc. Base";
            public static readonly string NomeTomadorCte = "Nome do Tomador/Destinatário";
            public static readonly string EnderecoTomadorCte = "Endereço do Tomador/Destinatário";
            public static readonly string ValorCargaAverbacaoCte = "Valor da Carga para Averbação";
        }

        /// <summary>
        /// Campos 
        /// </summary>
        private readonly TableAdapterField m_Id =
            new TableAdapterField(FieldsName.Id, FieldsDescription.Id, System.Data.DbType.Int32, 11, 0, true, true);

        /// <summary>
        /// Text columns are built with an integer as the third argument instead of a DbType. Every
        /// such field in this class is read through GetString by its property. KeyNfe gets 400
        /// here, the largest size among the key and identifier columns. Unlike m_Id above, which
        /// alone passes a DbType plus four more arguments, these use the three-argument form.
        /// </summary>
        private readonly TableAdapterField m_KeyNfe =
            new TableAdapterField(FieldsName.KeyNfe, FieldsDescription.KeyNfe, 400);

        private readonly TableAdapterField m_IeDest =
            new TableAdapterField(FieldsName.IeDest, FieldsDescription.IeDest, 30);

        /// <summary>
        /// Integer columns pass System.Data.DbType.Int32 with no size, and their properties read
        /// them through GetInt32.
        /// </summary>
        private readonly TableAdapterField m_CompanyId =
             new TableAdapterField(FieldsName.CompanyId, FieldsDescription.CompanyId, System.Data.DbType.Int32);

        private readonly TableAdapterField m_ImportSourceId =
            new TableAdapterField(FieldsName.ImportSourceId, FieldsDescription.ImportSourceId, System.Data.DbType.Int32);

        private readonly TableAdapterField m_DateAdd =
           new TableAdapterField(FieldsName.DateAdd, FieldsDescription.DateAdd, System.Data.DbType.DateTime);

        private readonly TableAdapterField m_DateReceived =
            new TableAdapterField(FieldsName.DateReceived, FieldsDescription.DateReceived, System.Data.DbType.DateTime);

        private readonly TableAdapterField m_DocDateReceived =
            new TableAdapterField(FieldsName.DocDateReceived, FieldsDescription.DocDateReceived, System.Data.DbType.DateTime);

        private readonly TableAdapterField m_DocTypeId =
            new TableAdapterField(FieldsName.DocTypeId, FieldsDescription.DocTypeId, System.Data.DbType.Int32);

        private readonly TableAdapterField m_DocEntry =
            new TableAdapterField(FieldsName.DocEntry, FieldsDescription.DocEntry, System.Data.DbType.Int32);

        private readonly TableAdapterField m_DocNum =
            new TableAdapterField(FieldsName.DocNum, FieldsDescription.DocNum, System.Data.DbType.Int32);

        /// <summary>
        /// Serial and Serie are both 20-character text columns, so document numbers and series are
        /// stored as strings, not numbers.
        /// </summary>
        private readonly TableAdapterField m_Serial =
            new TableAdapterField(FieldsName.Serial, FieldsDescription.Serial, 20);

        private readonly TableAdapterField m_Serie =
            new TableAdapterField(FieldsName.Serie, FieldsDescription.Serie, 20);

        /// <summary>
        /// IsDraft is one of the two inputs to EstaComoRascunhoNoSap; the other is StatusId.
        /// </summary>
        private readonly TableAdapterField m_IsDraft =
         new TableAdapterField(FieldsName.IsDraft, FieldsDescription.IsDraft, System.Data.DbType.Boolean);

        private readonly TableAdapterField m_TaxId =
            new TableAdapterField(FieldsName.TaxId, FieldsDescription.TaxId, 20);

        private readonly TableAdapterField m_CardCode =
            new TableAdapterField(FieldsName.CardCode, FieldsDescription.CardCode, 40);

        private readonly TableAdapterField m_CardName =
            new TableAdapterField(FieldsName.CardName, FieldsDescription.CardName, 250);

        /// <summary>
        /// Decimal columns (DocTotal, VolPesoL, VolPesoB, ValorFrete, ValorCargaAverbacaoCte) are
        /// declared with only a DbType and no size or scale argument.
        /// </summary>
        private readonly TableAdapterField m_DocTotal =
            new TableAdapterField(FieldsName.DocTotal, FieldsDescription.DocTotal, System.Data.DbType.Decimal);

        private readonly TableAdapterField m_StatusId =
            new TableAdapterField(FieldsName.StatusId, FieldsDescription.StatusId, System.Data.DbType.Int32);

        /// <summary>
        /// TipoRestricao and StatusRestricao are plain integers. Unlike StatusId, neither has an
        /// enum property on top of it.
        /// </summary>
        private readonly TableAdapterField m_TipoRestricao =
            new TableAdapterField(FieldsName.TipoRestricao, FieldsDescription.TipoRestricao, System.Data.DbType.Int32);

        private readonly TableAdapterField m_StatusRestricao =
            new TableAdapterField(FieldsName.StatusRestricao, FieldsDescription.StatusRestricao, System.Data.DbType.Int32);

        /// <summary>
        /// Binary column. The XmlFile property turns a null or non-byte-array value into an empty
        /// array when reading.
        /// </summary>
        private readonly TableAdapterField m_XmlFile =
            new TableAdapterField(FieldsName.XmlFile, FieldsDescription.XmlFile, System.Data.DbType.Binary);

        private readonly TableAdapterField m_ProtocolNumber =
            new TableAdapterField(FieldsName.ProtocolNumber, FieldsDescription.ProtocolNumber, 100);

        private readonly TableAdapterField m_EnvironmentId =
            new TableAdapterField(FieldsName.EnvironmentId, FieldsDescription.EnvironmentId, System.Data.DbType.Int32);

        private readonly TableAdapterField m_Comments =
            new TableAdapterField(FieldsName.Comments, FieldsDescription.Comments, 4000);

        /// <summary>
        /// SefazId is text limited to 5 characters, not an integer. It is compared and stored as a
        /// string.
        /// </summary>
        private readonly TableAdapterField m_SefazId =
            new TableAdapterField(FieldsName.SefazId, FieldsDescription.SefazId, 5);

        private readonly TableAdapterField m_IsOutput =
            new TableAdapterField(FieldsName.IsOutput, FieldsDescription.IsOutput, System.Data.DbType.Boolean);

        private readonly TableAdapterField m_XmlTypeId =
           new TableAdapterField(FieldsName.XmlTypeId, FieldsDescription.XmlTypeId, System.Data.DbType.Int32);

        private readonly TableAdapterField m_ImportOrExport =
            new TableAdapterField(FieldsName.ImportOrExport, FieldsDescription.ImportOrExport, System.Data.DbType.Boolean);
        
        private readonly TableAdapterField m_CodeCte =
            new TableAdapterField(FieldsName.CodeCte, FieldsDescription.CodeCte, 60);

        private readonly TableAdapterField m_DocReferencedId =
            new TableAdapterField(FieldsName.DocReferencedId, FieldsDescription.DocReferencedId, System.Data.DbType.Int32);

        /// <summary>
        /// IbgeCode is an Int32 column, while IbgeCodeMuniIni and IbgeCodeMuniFim below are
        /// 10-character text. The two text ones keep any leading zeros they are given, and the
        /// integer one cannot.
        /// </summary>
        private readonly TableAdapterField m_IbgeCode =
            new TableAdapterField(FieldsName.IbgeCode, FieldsDescription.IbgeCode, System.Data.DbType.Int32);

        private readonly TableAdapterField m_IbgeCodeMuniIni =
            new TableAdapterField(FieldsName.IbgeCodeMuniIni, FieldsDescription.IbgeCodeMuniIni, 10);

        private readonly TableAdapterField m_IbgeCodeMuniFim =
            new TableAdapterField(FieldsName.IbgeCodeMuniFim, FieldsDescription.IbgeCodeMuniFim, 10);

        private readonly TableAdapterField m_Modelo =
            new TableAdapterField(FieldsName.Modelo, FieldsDescription.Modelo, 10);

        private readonly TableAdapterField m_PayToCode =
            new TableAdapterField(FieldsName.PayToCode, FieldsDescription.PayToCode, 60);

        private readonly TableAdapterField m_IncludeDocument =
            new TableAdapterField(FieldsName.IncludeDocument, FieldsDescription.IncludeDocument, System.Data.DbType.Boolean);

        private readonly TableAdapterField m_DocInseridoPorLote =
            new TableAdapterField(FieldsName.DocInseridoPorLote, FieldsDescription.DocInseridoPorLote, System.Data.DbType.Boolean);

        private readonly TableAdapterField m_CompanyUpdate =
            new TableAdapterField(FieldsName.CompanyUpdate, FieldsDescription.CompanyUpdate, System.Data.DbType.Boolean);

        private readonly TableAdapterField m_IsDocDate =
            new TableAdapterField(FieldsName.IsDocDate, FieldsDescription.IsDocDate, System.Data.DbType.Boolean);

        /// <summary>
        /// Second binary column, handled by XmlFileNfse the same way XmlFile handles its own.
        /// </summary>
        private readonly TableAdapterField m_XmlFileNfse =
            new TableAdapterField(FieldsName.XmlFileNfse, FieldsDescription.XmlFileNfse, System.Data.DbType.Binary);

        private readonly TableAdapterField m_ProtocoloNfse =
            new TableAdapterField(FieldsName.ProtocoloNfse, FieldsDescription.ProtocoloNfse, 200);

        private readonly TableAdapterField m_IdentificadorNfse =
            new TableAdapterField(FieldsName.IdentificadorNfse, FieldsDescription.IdentificadorNfse, 200);

        /// <summary>
        /// The only Int64 column in the class. Its property is a long and reads through GetInt64,
        /// so values above Int32.MaxValue fit here and nowhere else.
        /// </summary>
        private readonly TableAdapterField m_ServicoTomadoId =
            new TableAdapterField(FieldsName.ServicoTomadoId, FieldsDescription.ServicoTomadoId, System.Data.DbType.Int64);

        private readonly TableAdapterField m_ParceiroXml =
            new TableAdapterField(FieldsName.ParceiroXml, FieldsDescription.ParceiroXml, 20);

        private readonly TableAdapterField m_NomeParceiroXml =
            new TableAdapterField(FieldsName.NomeParceiroXml, FieldsDescription.NomeParceiroXml, 200);

        private readonly TableAdapterField m_CodigoLayout =
            new TableAdapterField(FieldsName.CodigoLayout, FieldsDescription.CodigoLayout, 100);

        private readonly TableAdapterField m_CodigoNsu =
            new TableAdapterField(FieldsName.CodigoNsu, FieldsDescription.CodigoNsu, 20);

        private readonly TableAdapterField m_VolPesoL =
            new TableAdapterField(FieldsName.VolPesoL, FieldsDescription.VolPesoL, System.Data.DbType.Decimal);

        private readonly TableAdapterField m_VolPesoB =
           new TableAdapterField(FieldsName.VolPesoB, FieldsDescription.VolPesoB, System.Data.DbType.Decimal);

        /// <summary>
        /// The field is named m_IeXml but backs the IeParceiroXml column and the IeParceiroXml
        /// property.
        /// </summary>
        private readonly TableAdapterField m_IeXml =
          new TableAdapterField(FieldsName.IeParceiroXml, FieldsDescription.IeParceiroXml, 30);

        private readonly TableAdapterField m_NatOp =
          new TableAdapterField(FieldsName.NatOp, FieldsDescription.NatOp, 100);

        private readonly TableAdapterField m_EndEntidadeXml =
          new TableAdapterField(FieldsName.EndEntidadeXml, FieldsDescription.EndEntidadeXml, 1000);

        private readonly TableAdapterField m_LocalPrestacaoNfse =
            new TableAdapterField(FieldsName.LocalPrestacaoNfse, FieldsDescription.LocalPrestacaoNfse, 10);

        /// <summary>
        /// A DateTime column exposed through a nullable DateTime property, so callers can assign
        /// null to it.
        /// </summary>
        private readonly TableAdapterField m_DataDeLancamentoSap =
            new TableAdapterField(FieldsName.DataDeLancamentoSap, FieldsDescription.DataDeLancamentoSap, System.Data.DbType.DateTime);

        private readonly TableAdapterField m_UsuarioLancamentoSap =
            new TableAdapterField(FieldsName.UsuarioLancamentoSap, FieldsDescription.UsuarioLancamentoSap, 100);

        private readonly TableAdapterField m_DocDiEmiPropria =
        new TableAdapterField(FieldsName.DocDiEmiPropria, FieldsDescription.DocDiEmiPropria, System.Data.DbType.Boolean);

        /// <summary>
        /// DocEventoId holds the integer that the EventoDfeEnum property casts.
        /// </summary>
        private readonly TableAdapterField m_DocEventoId =
        new TableAdapterField(FieldsName.DocEventoId, FieldsDescription.DocEventoId, System.Data.DbType.Int32);
        /// <summary>
        /// IntegracaoId is 100-character text despite its Id suffix. StatusIntegracaoId and
        /// OcorrenciaId, the two fields after it, are Int32.
        /// </summary>
        private readonly TableAdapterField m_IntegracaoId =
           new TableAdapterField(FieldsName.IntegracaoId, FieldsDescription.IntegracaoId, 100);

        private readonly TableAdapterField m_StatusIntegracaoId =
            new TableAdapterField(FieldsName.StatusIntegracaoId, FieldsDescription.StatusIntegracaoId, System.Data.DbType.Int32);

        private readonly TableAdapterField m_OcorrenciaId =
            new TableAdapterField(FieldsName.OcorrenciaId, FieldsDescription.OcorrenciaId, System.Data.DbType.Int32);

        private readonly TableAdapterField m_PerfilParceiro =
            new TableAdapterField(FieldsName.PerfilParceiro, FieldsDescription.PerfilParceiro, 254);

        private readonly TableAdapterField m_DataDeVencimento =
           new TableAdapterField(FieldsName.DataDeVencimento, FieldsDescription.DataDeVencimento, System.Data.DbType.DateTime);

        /// <summary>
        /// Cfop is text capped at 6 characters.
        /// </summary>
        private readonly TableAdapterField m_Cfop =
            new TableAdapterField(FieldsName.Cfop, FieldsDescription.Cfop, 6);

        private readonly TableAdapterField m_ModalidadeFrete =
            new TableAdapterField(FieldsName.ModalidadeFrete, FieldsDescription.ModalidadeFrete, 255);

        private readonly TableAdapterField m_ValorFrete =
            new TableAdapterField(FieldsName.ValorFrete, FieldsDescription.ValorFrete, System.Data.DbType.Decimal);

        private readonly TableAdapterField m_Transportadora =
            new TableAdapterField(FieldsName.Transportadora, FieldsDescription.Transportadora, 250);

        private readonly TableAdapterField m_CnpjCpfTransportadora =
            new TableAdapterField(FieldsName.CnpjCpfTransportadora, FieldsDescription.CnpjCpfTransportadora, 20);

        private readonly TableAdapterField m_EnvioConfirmacaoAuto =
            new TableAdapterField(FieldsName.EnvioConfirmacaoAuto, FieldsDescription.EnvioConfirmacaoAuto, System.Data.DbType.Boolean);

        /// <summary>
        /// UFEmitente is text capped at 4 characters.
        /// </summary>
        private readonly TableAdapterField m_UFEmitente =
            new TableAdapterField(FieldsName.UFEmitente, FieldsDescription.UFEmitente, 4);

        /// <summary>
        /// GarantirStatusUploadDfeCloud checks this field's raw Value before each update and fills
        /// it when null.
        /// </summary>
        private readonly TableAdapterField m_StatusUploadDfeCloud =
            new TableAdapterField(FieldsName.StatusUploadDfeCloud, FieldsDescription.StatusUploadDfeCloud, System.Data.DbType.Int32);
        private readonly TableAdapterField m_BaseDocIntegration =
            new TableAdapterField(FieldsName.BaseDocIntegration, FieldsDescription.BaseDocIntegration, System.Data.DbType.Int32);

        private readonly TableAdapterField m_TipoDocBase =
            new TableAdapterField(FieldsName.TipoDocBase, FieldsDescription.TipoDocBase, System.Data.DbType.Int32);

        private readonly TableAdapterField m_DocBaseEntry =
            new TableAdapterField(FieldsName.DocBaseEntry, FieldsDescription.DocBaseEntry, System.Data.DbType.Int32);

        /// <summary>
        /// NomeTomadorCte (200), EnderecoTomadorCte (1000) and the decimal ValorCargaAverbacaoCte
        /// are the last three columns declared.
        /// </summary>
        private readonly TableAdapterField m_NomeTomadorCte =
            new TableAdapterField(FieldsName.NomeTomadorCte, FieldsDescription.NomeTomadorCte, 200);

        private readonly TableAdapterField m_EnderecoTomadorCte =
            new TableAdapterField(FieldsName.EnderecoTomadorCte, FieldsDescription.EnderecoTomadorCte, 1000);

        private readonly TableAdapterField m_ValorCargaAverbacaoCte =
            new TableAdapterField(FieldsName.ValorCargaAverbacaoCte, FieldsDescription.ValorCargaAverbacaoCte, System.Data.DbType.Decimal);
        #endregion
        /// <summary>
        /// Runs before each add and overwrites DateAdd with DataBaseAdapter.GetServerDate(). Any
        /// DateAdd a caller set beforehand is discarded. Nothing in this class sets DateAdd on
        /// update, so within this class the value keeps what was stamped at add time.
        /// </summary>
        private void DocReceived_OnBeforeAdd(object sender, TableAdapterEventArgs e)
        {
            DateAdd = DataBaseAdapter.GetServerDate();
        }

        /// <summary>
        /// Runs before each update. The null check for StatusUploadDfeCloud is hooked only here, so
        /// a record being added is not defaulted by this class.
        /// </summary>
        private void DocReceived_OnBeforeUpdate(object sender, TableAdapterEventArgs e)
        {
            GarantirStatusUploadDfeCloud();
        }
        /// <summary>
        /// Tests the field's raw Value rather than the StatusUploadDfeCloud property. That property
        /// returns a non-nullable int and cannot show that the column was never set. Only null is
        /// replaced. An explicit value, including 0, is left as is.
        /// </summary>
        private void GarantirStatusUploadDfeCloud()
        {
            if (null == m_StatusUploadDfeCloud.Value)
            {
                StatusUploadDfeCloudEnum = StatusUploadDfeCloudEnum.Todos;
            }
        }

        /// <summary>
        /// Passes the table name and false to the base constructor, then subscribes the two hooks.
        /// Each instance wires its own handlers, so every DocReceived built through this
        /// constructor gets the DateAdd stamp and the upload-status default.
        /// </summary>
        public DocReceived()
            : base(Definition.TableName, false)
        {
            OnBeforeAdd += new TableAdapterEventHandler(DocReceived_OnBeforeAdd);
            OnBeforeUpdate += new TableAdapterEventHandler(DocReceived_OnBeforeUpdate);
        }

        /// <summary>
        /// Chains to the parameterless constructor first, so the add and update hooks are attached
        /// before CopyBy fills this instance from pDocReceived.
        /// </summary>
        public DocReceived(DocReceived pDocReceived) : this()
        {
            CopyBy(pDocReceived);
        }

        /// <summary>
        /// Id is the one column whose field uses the extended constructor form.
        /// </summary>
        public int Id
        {
            get { return m_Id.GetInt32(); }
            set { m_Id.Value = value; }
        }

        public string KeyNfe
        {
            get { return m_KeyNfe.GetString(); }
            set { m_KeyNfe.Value = value; }
        }

        public string IeDest
        {
            get { return m_IeDest.GetString(); }
            set { m_IeDest.Value = value; }
        }

        public int CompanyId
        {
            get { return m_CompanyId.GetInt32(); }
            set { m_CompanyId.Value = value; }
        }

        public int ImportSourceId
        {
            get { return m_ImportSourceId.GetInt32(); }
            set { m_ImportSourceId.Value = value; }
        }

        /// <summary>
        /// Casts ImportSourceId directly, and C# does not check the cast. For example, an
        /// ImportSourceId of 99 with no matching member yields (ImportSourceEnum)99, not an
        /// exception. The setter converts with To&lt;int&gt;() and goes through ImportSourceId, so
        /// both properties always agree.
        /// </summary>
        public ImportSourceEnum ImportSource
        {
            get { return (ImportSourceEnum)ImportSourceId; }
            set { ImportSourceId = value.To<int>(); }
        }

        /// <summary>
        /// Set automatically before each add by DocReceived_OnBeforeAdd, so a value set here before
        /// an add does not survive it.
        /// </summary>
        public DateTime DateAdd
        {
            get { return m_DateAdd.GetDateTime(); }
            set { m_DateAdd.Value = value; }
        }

        /// <summary>
        /// Labelled as the document date, while DocDateReceived is labelled as the receipt date.
        /// </summary>
        public DateTime DateReceived
        {
            get { return m_DateReceived.GetDateTime(); }
            set { m_DateReceived.Value = value; }
        }

        public DateTime DocDateReceived
        {
            get { return m_DocDateReceived.GetDateTime(); }
            set { m_DocDateReceived.Value = value; }
        }

        /// <summary>
        /// DataDeVencimento's field is declared after the CFOP-area fields but is exposed here next
        /// to the other dates. Only property order differs.
        /// </summary>
        public DateTime DataDeVencimento
        {
            get { return m_DataDeVencimento.GetDateTime(); }
            set { m_DataDeVencimento.Value = value; }
        }

        public int DocTypeId
        {
            get { return m_DocTypeId.GetInt32(); }
            set { m_DocTypeId.Value = value; }
        }

        public int DocNum
        {
            get { return m_DocNum.GetInt32(); }
            set { m_DocNum.Value = value; }
        }

        public int DocEntry
        {
            get { return m_DocEntry.GetInt32(); }
            set { m_DocEntry.Value = value; }
        }

        public string Serial
        {
            get { return m_Serial.GetString(); }
            set { m_Serial.Value = value; }
        }

        public string Serie
        {
            get { return m_Serie.GetString(); }
            set { m_Serie.Value = value; }
        }

        /// <summary>
        /// Reading IsDraft alone can miss records whose status marks them as imported drafts.
        /// EstaComoRascunhoNoSap covers both cases.
        /// </summary>
        public bool IsDraft
        {
            get { return m_IsDraft.GetBoolean(); }
            set { m_IsDraft.Value = value; }
        }

        /// <summary>
        /// True when either signal is present. For example, IsDraft false with StatusEnum
        /// DraftImported gives true, IsDraft true with any status gives true, and only IsDraft
        /// false with any other status gives false.
        /// </summary>
        public bool EstaComoRascunhoNoSap()
        {
            return IsDraft || StatusEnum == DocReceivedStatusEnum.DraftImported;
        }

        public string TaxId
        {
            get { return m_TaxId.GetString(); }
            set { m_TaxId.Value = value; }
        }

        public string CardCode
        {
            get { return m_CardCode.GetString(); }
            set { m_CardCode.Value = value; }
        }

        public string CardName
        {
            get { return m_CardName.GetString(); }
            set { m_CardName.Value = value; }
        }

        public decimal DocTotal
        {
            get { return m_DocTotal.GetDecimal(); }
            set { m_DocTotal.Value = value; }
        }

        public int StatusId
        {
            get { return m_StatusId.GetInt32(); }
            set { m_StatusId.Value = value; }
        }
        /// <summary>
        /// Same unchecked cast as ImportSource. A StatusId with no member in DocReceivedStatusEnum
        /// comes back as an unnamed enum value, and it will not equal DraftImported in
        /// EstaComoRascunhoNoSap.
        /// </summary>
        public DocReceivedStatusEnum StatusEnum
        {
            get { return (DocReceivedStatusEnum)this.StatusId; }
            set { this.StatusId = value.To<int>(); }
        }

        /// <summary>
        /// The as cast yields null when Value is null or not a byte array, and ?? then returns a
        /// fresh empty array on every read. Callers can test Length == 0 but never get null.
        /// Writing into that empty array does not change the field. Assigning null stores null, and
        /// reading it afterwards still gives an empty array.
        /// </summary>
        public byte[] XmlFile
        {
            get { return (m_XmlFile.Value as byte[]) ?? new byte[0]; }
            set { m_XmlFile.Value = value; }
        }

        public string ProtocolNumber
        {
            get { return m_ProtocolNumber.GetString(); }
            set { m_ProtocolNumber.Value = value; }
        }

        public int EnvironmentId
        {
            get { return m_EnvironmentId.GetInt32(); }
            set { m_EnvironmentId.Value = value; }
        }

        /// <summary>
        /// Casts EnvironmentId into ProcessEnviromentEnum without checking; the setter converts
        /// back with To&lt;int&gt;().
        /// </summary>
        public ProcessEnviromentEnum EnvironmentEnum
        {
            get { return (ProcessEnviromentEnum)this.EnvironmentId; }
            set { this.EnvironmentId = value.To<int>(); }
        }

        public string Comments
        {
            get { return m_Comments.GetString(); }
            set { m_Comments.Value = value; }
        }

        public string SefazId
        {
            get { return m_SefazId.GetString(); }
            set { m_SefazId.Value = value; }
        }

        /// <summary>
        /// IsOutput is the only input to InOrOut.
        /// </summary>
        public bool IsOutput
        {
            get { return m_IsOutput.GetBoolean(); }
            set { m_IsOutput.Value = value; }
        }

        public int XmlTypeId
        {
            get { return m_XmlTypeId.GetInt32(); }
            set { m_XmlTypeId.Value = value; }
        }

        /// <summary>
        /// The property shares its name with its type. This is legal in C#, and the getter and
        /// setter cast and convert through XmlTypeId.
        /// </summary>
        public XmlTypeEnum XmlTypeEnum
        {
            get { return (XmlTypeEnum)XmlTypeId; }
            set { XmlTypeId = value.To<int>(); }
        }

        public bool ImportOrExport
        {
            get { return m_ImportOrExport.GetBoolean(); }
            set { m_ImportOrExport.Value = value; }
        }

        public string CodeCte
        {
            get { return m_CodeCte.GetString(); }
            set { m_CodeCte.Value = value; }
        }

        /// <summary>
        /// Read-only and derived on every read: IsOutput false gives Entrada and true gives Saida.
        /// To change the direction, set IsOutput.
        /// </summary>
        public InOrOutEnum InOrOut
        {
            get { return !IsOutput ? InOrOutEnum.Entrada : InOrOutEnum.Saida; }
        }

        public int DocReferencedId
        {
            get { return m_DocReferencedId.GetInt32(); }
            set { m_DocReferencedId.Value = value; }
        }

        /// <summary>
        /// IbgeCode is an int, unlike the text IbgeCodeMuniIni and IbgeCodeMuniFim below.
        /// </summary>
        public int IbgeCode
        {
            get { return m_IbgeCode.GetInt32(); }
            set { m_IbgeCode.Value = value; }
        }

        public string IbgeCodeMuniIni
        {
            get { return m_IbgeCodeMuniIni.GetString(); }
            set { m_IbgeCodeMuniIni.Value = value; }
        }

        public string IbgeCodeMuniFim
        {
            get { return m_IbgeCodeMuniFim.GetString(); }
            set { m_IbgeCodeMuniFim.Value = value; }
        }

        public string Modelo
        {
            get { return m_Modelo.GetString(); }
            set { m_Modelo.Value = value; }
        }

        public string PayToCode
        {
            get { return m_PayToCode.GetString(); }
            set { m_PayToCode.Value = value; }
        }

        public bool IncludeDocument
        {
            get { return m_IncludeDocument.GetBoolean(); }
            set { m_IncludeDocument.Value = value; }
        }

        public bool DocInseridoPorLote
        {
            get { return m_DocInseridoPorLote.GetBoolean(); }
            set { m_DocInseridoPorLote.Value = value; }
        }

        public bool CompanyUpdate
        {
            get { return m_CompanyUpdate.GetBoolean(); }
            set { m_CompanyUpdate.Value = value; }
        }

        public bool IsDocDate
        {
            get { return m_IsDocDate.GetBoolean(); }
            set { m_IsDocDate.Value = value; }
        }

        /// <summary>
        /// Same read rule as XmlFile: a null or non-byte-array value comes back as a new empty
        /// array.
        /// </summary>
        public byte[] XmlFileNfse
        {
            get { return (m_XmlFileNfse.Value as byte[]) ?? new byte[0]; }
            set { m_XmlFileNfse.Value = value; }
        }

        public string ProtocoloNfse
        {
            get { return m_ProtocoloNfse.GetString(); }
            set { m_ProtocoloNfse.Value = value; }
        }

        public string IdentificadorNfse
        {
            get { return m_IdentificadorNfse.GetString(); }
            set { m_IdentificadorNfse.Value = value; }
        }

        /// <summary>
        /// The only long property, backed by the Int64 field and read with GetInt64.
        /// </summary>
        public long ServicoTomadoId
        {
            get { return m_ServicoTomadoId.GetInt64(); }
            set { m_ServicoTomadoId.Value = value; }
        }

        public string ParceiroXml
        {
            get { return m_ParceiroXml.GetString(); }
            set { m_ParceiroXml.Value = value; }
        }

        public string NomeParceiroXml
        {
            get { return m_NomeParceiroXml.GetString(); }
            set { m_NomeParceiroXml.Value = value; }
        }

        public string CodigoLayout
        {
            get { return m_CodigoLayout.GetString(); }
            set { m_CodigoLayout.Value = value; }
        }

        public string CodigoNsu
        {
            get { return m_CodigoNsu.GetString(); }
            set { m_CodigoNsu.Value = value; }
        }

        public decimal VolPesoL
        {
            get { return m_VolPesoL.GetDecimal(); }
            set { m_VolPesoL.Value = value; }
        }

        public decimal VolPesoB
        {
            get { return m_VolPesoB.GetDecimal(); }
            set { m_VolPesoB.Value = value; }
        }

        /// <summary>
        /// Backed by m_IeXml, whose column name is IeParceiroXml.
        /// </summary>
        public string IeParceiroXml
        {
            get { return m_IeXml.GetString(); }
            set { m_IeXml.Value = value; }
        }

        public string NatOp
        {
            get { return m_NatOp.GetString(); }
            set { m_NatOp.Value = value; }
        }
        public string EndEntidadeXml
        {
            get { return m_EndEntidadeXml.GetString(); }
            set { m_EndEntidadeXml.Value = value; }
        }

        public string LocalPrestacaoNfse
        {
            get { return m_LocalPrestacaoNfse.GetString(); }
            set { m_LocalPrestacaoNfse.Value = value; }
        }
        /// <summary>
        /// StatusRestricao and TipoRestricao expose raw integers with no enum conversion.
        /// </summary>
        public int StatusRestricao
        {
            get { return m_StatusRestricao.GetInt32(); }
            set { m_StatusRestricao.Value = value; }
        }
        public int TipoRestricao
        {
            get { return m_TipoRestricao.GetInt32(); }
            set { m_TipoRestricao.Value = value; }
        }

        /// <summary>
        /// The setter stores whatever it gets, including null, into the field. The getter returns
        /// GetDateTime()'s result as a nullable DateTime.
        /// </summary>
        public DateTime? DataDeLancamentoSap
        {
            get { return m_DataDeLancamentoSap.GetDateTime(); }
            set { m_DataDeLancamentoSap.Value = value; }
        }

        public bool DocDiEmiPropria
        {
            get { return m_DocDiEmiPropria.GetBoolean(); }
            set { m_DocDiEmiPropria.Value = value; }
        }
        public int DocEventoId
        {
            get { return m_DocEventoId.GetInt32(); }
            set { m_DocEventoId.Value = value; }
        }

        /// <summary>
        /// Wraps DocEventoId with the same unchecked cast and To&lt;int&gt;() conversion used by
        /// the other enum properties.
        /// </summary>
        public DocReceivedEventEnum EventoDfeEnum
        {
            get { return (DocReceivedEventEnum)DocEventoId; }
            set { DocEventoId = value.To<int>(); }
        }

        public string UsuarioLancamentoSap
        {
            get { return m_UsuarioLancamentoSap.GetString(); }
            set { m_UsuarioLancamentoSap.Value = value; }
        }

        public string IntegracaoId
        {
            get { return m_IntegracaoId.GetString(); }
            set { m_IntegracaoId.Value = value; }
        }

        public int StatusIntegracaoId
        {
            get { return m_StatusIntegracaoId.GetInt32(); }
            set { m_StatusIntegracaoId.Value = value; }
        }
        /// <summary>
        /// Enum view of StatusIntegracaoId, so reading either one reflects a write to the other.
        /// </summary>
        public DocReceivedStatusIntegracaoEnum StatusIntegracaoIdEnum
        {
            get { return (DocReceivedStatusIntegracaoEnum)StatusIntegracaoId; }
            set { StatusIntegracaoId = value.To<int>(); }
        }

        public int OcorrenciaId
        {
            get { return m_OcorrenciaId.GetInt32(); }
            set { m_OcorrenciaId.Value = value; }
        }

        public string PerfilParceiro
        {
            get { return m_PerfilParceiro.GetString(); }
            set { m_PerfilParceiro.Value = value; }
        }

        public string Cfop
        {
            get { return m_Cfop.GetString(); }
            set { m_Cfop.Value = value; }
        }

        /// <summary>
        /// A nullable auto-property with no TableAdapterField. It is not one of the table's
        /// columns, and null means it was never set on this object.
        /// </summary>
        public bool? NaoConsiderarUtilizacaoDoPedidoNaImportacao { get; set; }

        public string ModalidadeFrete
        {
            get { return m_ModalidadeFrete.GetString(); }
            set { m_ModalidadeFrete.Value = value; }
        }

        public decimal ValorFrete
        {
            get { return m_ValorFrete.GetDecimal(); }
            set { m_ValorFrete.Value = value; }
        }

        public string Transportadora
        {
            get { return m_Transportadora.GetString(); }
            set { m_Transportadora.Value = value; }
        }

        public string CnpjCpfTransportadora
        {
            get { return m_CnpjCpfTransportadora.GetString(); }
            set { m_CnpjCpfTransportadora.Value = value; }
        }

        public bool EnvioConfirmacaoAuto
        {
            get { return m_EnvioConfirmacaoAuto.GetBoolean(); }
            set { m_EnvioConfirmacaoAuto.Value = value; }
        }

        public string UFEmitente
        {
            get { return m_UFEmitente.GetString(); }
            set { m_UFEmitente.Value = value; }
        }

        /// <summary>
        /// Returns an int even when the column is null. That is why GarantirStatusUploadDfeCloud
        /// checks the field's Value and not this property.
        /// </summary>
        public int StatusUploadDfeCloud
        {
            get { return m_StatusUploadDfeCloud.GetInt32(); }
            set { m_StatusUploadDfeCloud.Value = value; }
        }

        public StatusUploadDfeCloudEnum StatusUploadDfeCloudEnum
        {
            get { return (StatusUploadDfeCloudEnum)StatusUploadDfeCloud; }
            set { StatusUploadDfeCloud = value.To<int>(); }
        }

        /// <summary>
        /// BaseDocIntegration, TipoDocBase and DocBaseEntry are exposed as raw integers with no
        /// enum wrapper.
        /// </summary>
        public int BaseDocIntegration
        {
            get { return m_BaseDocIntegration.GetInt32(); }
            set { m_BaseDocIntegration.Value = value; }
        }

        public int TipoDocBase
        {
            get { return m_TipoDocBase.GetInt32(); }
            set { m_TipoDocBase.Value = value; }
        }

        public int DocBaseEntry
        {
            get { return m_DocBaseEntry.GetInt32(); }
            set { m_DocBaseEntry.Value = value; }
        }
        public string NomeTomadorCte
        {
            get { return m_NomeTomadorCte.GetString(); }
            set { m_NomeTomadorCte.Value = value; }
        }

        public string EnderecoTomadorCte
        {
            get { return m_EnderecoTomadorCte.GetString(); }
            set { m_EnderecoTomadorCte.Value = value; }
        }

        /// <summary>
        /// Last column-backed property. Everything after it is a plain auto-property.
        /// </summary>
        public decimal ValorCargaAverbacaoCte
        {
            get { return m_ValorCargaAverbacaoCte.GetDecimal(); }
            set { m_ValorCargaAverbacaoCte.Value = value; }
        }

        /// <summary>
        /// ParceiroGenerico, DeveAtualizarEntidade, EntidadePedido, NumeroPedido and BPLId are
        /// ordinary auto-properties with no TableAdapterField. They live only on this object and
        /// are not among the mapped columns.
        /// </summary>
        public bool ParceiroGenerico { get; set; }

        public bool DeveAtualizarEntidade { get; set; }

        public int EntidadePedido { get; set; }

        public long NumeroPedido { get; set; }

        /// <summary>
        /// BPLId is an int auto-property that defaults to 0 until assigned.
        /// </summary>
        public int BPLId { get; set; }

    }
}
