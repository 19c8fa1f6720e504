using System;
using Nampula.DI;
using Nampula.DI.B1.Documents;
using TaxOne.Tipos;
using InvoiceOne.DI.Settings;

namespace InvoiceOne.DI.Processes
{
    /// <summary>
    /// Classe que representa uma tabela da UDT Documento NF-e
    /// </summary>
    public class Process : TableAdapter
    {
        #region Construtores
        /// <summary>
        /// Herança do TableAdapter para controle automático das propriedades. Nele temos um Evento OnBeforeAdd.
        /// </summary>
        public Process() : base(Definition.TableName, false)
        {
            base.OnBeforeAdd += Process_OnBeforeAdd;
        }

        private void Process_OnBeforeAdd(object Sender, TableAdapterEventArgs e)
        {
            if (BatchId == 0)
                BatchId = GetBatchId();
        }

        /// <summary>
        /// Cria uma cópia do objeto aprimorado.
        /// </summary>
        /// <param name="pProcess">Aprimorado de origem</param>
        public Process(Process pProcess) : this()
        {
            CopyBy(pProcess);
        }
        #endregion

        #region Membros Privados

        private readonly TableAdapterField m_BatchId = new TableAdapterField(FieldsName.BatchId, FieldsDescription.BatchId, System.Data.DbType.Int64, 11, (object)0, true, false);
        private readonly TableAdapterField m_CompanyId = new TableAdapterField(FieldsName.CompanyId, FieldsDescription.CompanyId, System.Data.DbType.Int32);
        private readonly TableAdapterField m_DocType = new TableAdapterField(FieldsName.DocType, FieldsDescription.DocType, System.Data.DbType.Int32);
        private readonly TableAdapterField m_DocEntry = new TableAdapterField(FieldsName.DocEntry, FieldsDescription.DocEntry, System.Data.DbType.Int32);
        private readonly TableAdapterField m_CreateDate = new TableAdapterField(FieldsName.CreateDate, FieldsDescription.CreateDate, System.Data.DbType.DateTime);
        private readonly TableAdapterField m_KeyNfe = new TableAdapterField(FieldsName.KeyNfe, FieldsDescription.KeyNfe, 200);
        private readonly TableAdapterField m_StatusId = new TableAdapterField(FieldsName.StatusId, FieldsDescription.StatusId, System.Data.DbType.Int32);
        private readonly TableAdapterField m_IsManual = new TableAdapterField(FieldsName.IsManual, FieldsDescription.IsManual, System.Data.DbType.Boolean);
        private readonly TableAdapterField m_IsCanceled = new TableAdapterField(FieldsName.IsCanceled, FieldsDescription.IsCanceled, System.Data.DbType.Boolean);
        private readonly TableAdapterField m_IsChargeBack = new TableAdapterField(FieldsName.IsChargeBack, FieldsDescription.IsChargeBack, System.Data.DbType.Boolean);
        private readonly TableAdapterField m_IsDisabling = new TableAdapterField(FieldsName.IsDisabling, FieldsDescription.IsDisabling, System.Data.DbType.Boolean);
        private readonly TableAdapterField m_DeliveryAddress = new TableAdapterField(FieldsName.DeliveryAddress, FieldsDescription.DeliveryAddress, 200);
        private readonly TableAdapterField m_ProtocolNumber = new TableAdapterField(FieldsName.ProtocolNumber, FieldsDescription.ProtocolNumber, 200);
        private readonly TableAdapterField m_IsExtemporaneous = new TableAdapterField(FieldsName.IsExtemporaneous, FieldsDescription.IsExtemporaneous, System.Data.DbType.Boolean);
        private readonly TableAdapterField m_ModelId = new TableAdapterField(FieldsName.ModelId, FieldsDescription.ModelId, 4);
        private readonly TableAdapterField m_LayoutVersionId = new TableAdapterField(FieldsName.LayoutVersionId, FieldsDescription.LayoutVersionId, System.Data.DbType.Int32);
        private readonly TableAdapterField m_LayoutVersion = new TableAdapterField(FieldsName.LayoutVersion, FieldsDescription.LayoutVersion, 6);
        private readonly TableAdapterField m_EmissionTypeId = new TableAdapterField(FieldsName.EmissionTypeId, FieldsDescription.EmissionTypeId, System.Data.DbType.Int32);
        private readonly TableAdapterField m_EntidadeRetiradaId = new TableAdapterField(FieldsName.EntidadeRetiradaId, FieldsDescription.EntidadeRetiradaId, System.Data.DbType.Int32);
        private readonly TableAdapterField m_DestinoOperacao = new TableAdapterField(FieldsName.DestinoOperacao, FieldsDescription.DestinoOperacao, System.Data.DbType.Int32);
        private readonly TableAdapterField m_EmailCopia = new TableAdapterField(FieldsName.EmailCopia, FieldsDescription.EmailCopia, 240);
        private readonly TableAdapterField m_GenerateTagDevolutionIpi = new TableAdapterField(FieldsName.GenerateTagDevolutionIpi, FieldsDescription.GenerateTagDevolutionIpi, System.Data.DbType.Boolean);
        private readonly TableAdapterField m_NotPrintFooterDisc = new TableAdapterField(FieldsName.NotPrintFooterDisc, FieldsDescription.NotPrintFooterDisc, System.Data.DbType.Boolean);
        private readonly TableAdapterField m_InfFisco = new TableAdapterField(FieldsName.InfFisco, FieldsDescription.InfFisco, 2000);
        private readonly TableAdapterField m_InfComplementar = new TableAdapterField(FieldsName.InfComplementar, FieldsDescription.InfComplementar, 4000);
        private readonly TableAdapterField m_ExigeImpressao = new TableAdapterField(FieldsName.ExigeImpressao, FieldsDescription.ExigeImpressao, System.Data.DbType.Boolean);
        private readonly TableAdapterField m_NumeroDaRota = new TableAdapterField(FieldsName.NumeroDaRota, FieldsDescription.NumeroDaRota, 60);
        private readonly TableAdapterField m_NaoEnviarAutomaticamente = new TableAdapterField(FieldsName.NaoEnviarAutomaticamente, FieldsDescription.NaoEnviarAutomaticamente, System.Data.DbType.Boolean);
        private readonly TableAdapterField m_AtualizadoViaTrans = new TableAdapterField(FieldsName.AtualizadoViaTrans, FieldsDescription.AtualizadoViaTrans, System.Data.DbType.Boolean);
        private readonly TableAdapterField m_StatusEventoId = new TableAdapterField(FieldsName.StatusEventoId, FieldsDescription.StatusEventoId, System.Data.DbType.Int32);
        private readonly TableAdapterField m_EndEntregaPadrao = new TableAdapterField(FieldsName.EndEntregaPadrao, FieldsDescription.EndEntregaPadrao, 200);
        private readonly TableAdapterField m_AbaterDesonItemGratuito = new TableAdapterField(FieldsName.AbaterDesonItemGratuito, FieldsDescription.AbaterDesonItemGratuito, System.Data.DbType.Boolean);
        private readonly TableAdapterField m_DestacarIpiNfeFutura = new TableAdapterField(FieldsName.DestacarIpiNfeFutura, FieldsDescription.DestacarIpiNfeFutura, System.Data.DbType.Boolean);
        private readonly TableAdapterField m_DataDeAutorizacao = new TableAdapterField(FieldsName.DataDeAutorizacao, FieldsDescription.DataDeAutorizacao, System.Data.DbType.DateTime);
        private readonly TableAdapterField m_ProvedorSefazId = new TableAdapterField(FieldsName.ProvedorSefazId, FieldsDescription.ProvedorSefazId, System.Data.DbType.Int32);
        private readonly TableAdapterField m_XmlEnvAssinado = new TableAdapterField(FieldsName.XmlEnvAssinado, FieldsDescription.XmlEnvAssinado, System.Data.DbType.Binary);
        private readonly TableAdapterField m_XmlSefaz = new TableAdapterField(FieldsName.XmlSefaz, FieldsDescription.XmlSefaz, System.Data.DbType.Binary);
        private readonly TableAdapterField m_TipoDeEmissaoId = new TableAdapterField(FieldsName.TipoDeEmissaoId, FieldsDescription.TipoDeEmissaoId, System.Data.DbType.Int32);
        private readonly TableAdapterField m_EmailStatusId = new TableAdapterField(FieldsName.EmailStatusId, FieldsDescription.EmailStatusId, System.Data.DbType.Int32);
        private readonly TableAdapterField m_GerarArquivos = new TableAdapterField(FieldsName.GerarArquivos, FieldsDescription.GerarArquivos, System.Data.DbType.Boolean);
        private readonly TableAdapterField m_EmailParticipantes = new TableAdapterField(FieldsName.EmailParticipantes, FieldsDescription.EmailParticipantes, 500);
        private readonly TableAdapterField m_StatusEpecId = new TableAdapterField(FieldsName.StatusEpecId, FieldsDescription.StatusEpecId, System.Data.DbType.Int32);
        private readonly TableAdapterField m_StatusWebClientId = new TableAdapterField(FieldsName.StatusWebClientId, FieldsDescription.StatusWebClientId, System.Data.DbType.Int32);
        private readonly TableAdapterField m_cMDFe = new TableAdapterField(FieldsName.cMDFe, FieldsDescription.cMDFe, 30);
        private readonly TableAdapterField m_cDV = new TableAdapterField(FieldsName.cDV, FieldsDescription.cDV, 5);
        private readonly TableAdapterField m_tpEmis = new TableAdapterField(FieldsName.tpEmis, FieldsDescription.tpEmis, System.Data.DbType.Int32);
        private readonly TableAdapterField m_xJust = new TableAdapterField(FieldsName.xJust, FieldsDescription.xJust, 500);
        private readonly TableAdapterField m_dhCont = new TableAdapterField(FieldsName.dhCont, FieldsDescription.dhCont, System.Data.DbType.DateTime);
        private readonly TableAdapterField m_TEnvAuto = new TableAdapterField(FieldsName.TEnvAuto, FieldsDescription.TEnvAuto, System.Data.DbType.Int32);
        private readonly TableAdapterField m_TRetAuto = new TableAdapterField(FieldsName.TRetAuto, FieldsDescription.TRetAuto, System.Data.DbType.Int32);
        private readonly TableAdapterField m_TEnvCancel = new TableAdapterField(FieldsName.TEnvCancel, FieldsDescription.TEnvCancel, System.Data.DbType.Int32);
        private readonly TableAdapterField m_TRetCancel = new TableAdapterField(FieldsName.TRetCancel, FieldsDescription.TRetCancel, System.Data.DbType.Int32);
        private readonly TableAdapterField m_TEnvCCorrecao = new TableAdapterField(FieldsName.TEnvCCorrecao, FieldsDescription.TEnvCCorrecao, System.Data.DbType.Int32);
        private readonly TableAdapterField m_TRetCCorrecao = new TableAdapterField(FieldsName.TRetCCorrecao, FieldsDescription.TRetCCorrecao, System.Data.DbType.Int32);
        private readonly TableAdapterField m_TEnvInut = new TableAdapterField(FieldsName.TEnvInut, FieldsDescription.TEnvInut, System.Data.DbType.Int32);
        private readonly TableAdapterField m_TRetInut = new TableAdapterField(FieldsName.TRetInut, FieldsDescription.TRetInut, System.Data.DbType.Int32);
        private readonly TableAdapterField m_RecriarDanfe = new TableAdapterField(FieldsName.RecriarDanfe, FieldsDescription.RecriarDanfe, System.Data.DbType.Boolean);
        private readonly TableAdapterField m_EmailsEnviados = new TableAdapterField(FieldsName.EmailsEnviados, FieldsDescription.EmailsEnviados, 2000);
        private readonly TableAdapterField m_IsService = new TableAdapterField(FieldsName.IsService, FieldsDescription.IsService, System.Data.DbType.Boolean);
        private readonly TableAdapterField m_CreditoPresumidoAutorizado = new TableAdapterField(FieldsName.CreditoPresumidoAutorizado, FieldsDescription.CreditoPresumidoAutorizado, System.Data.DbType.Boolean);
        private readonly TableAdapterField m_NaoDestacarTagPcVcPresumido = new TableAdapterField(FieldsName.NaoDestacarTagPcVcPresumido, FieldsDescription.NaoDestacarTagPcVcPresumido, System.Data.DbType.Boolean);
        private readonly TableAdapterField m_StatusImpressao = new TableAdapterField(FieldsName.StatusImpressao, FieldsDescription.StatusImpressao, System.Data.DbType.Int32);
        private readonly TableAdapterField m_StatusDeTransmissaoId = new TableAdapterField(FieldsName.StatusDeTransmissaoId, FieldsDescription.StatusDeTransmissaoId, System.Data.DbType.Int32);
        private readonly TableAdapterField m_UltimaAlocacao = new TableAdapterField(FieldsName.UltimaAlocacao, FieldsDescription.UltimaAlocacao, System.Data.DbType.DateTime);
        private readonly TableAdapterField m_TReEnvAuto = new TableAdapterField(FieldsName.TReEnvAuto, FieldsDescription.TReEnvAuto, System.Data.DbType.Int32);
        private readonly TableAdapterField m_Servico = new TableAdapterField(FieldsName.Servico, FieldsDescription.Servico, 200);
        private readonly TableAdapterField m_FilaDeEnvio = new TableAdapterField(FieldsName.FilaDeEnvio, FieldsDescription.FilaDeEnvio, System.Data.DbType.Int32);
        private readonly TableAdapterField m_TokenReserva = new TableAdapterField(FieldsName.TokenReserva, FieldsDescription.TokenReserva, 36);
        private readonly TableAdapterField m_NaoConsiderarDescontoItemGratuito = new TableAdapterField(FieldsName.NaoConsiderarDescontoItemGratuito, FieldsDescription.NaoConsiderarDescontoItemGratuito, System.Data.DbType.Boolean);
        private readonly TableAdapterField m_TipoDeNotaDeCredito = new TableAdapterField(FieldsName.TipoDeNotaDeCredito, FieldsDescription.TipoDeNotaDeCredito, 2);
        private readonly TableAdapterField m_TipoDeNotaDeDebito = new TableAdapterField(FieldsName.TipoDeNotaDeDebito, FieldsDescription.TipoDeNotaDeDebito, 2);
        private readonly TableAdapterField m_ReferenciaDocumentoNoXml = new TableAdapterField(FieldsName.ReferenciaDocumentoNoXml, FieldsDescription.ReferenciaDocumentoNoXml, System.Data.DbType.Boolean);

        #endregion

        #region Métodos

        /// <summary>
        /// Retorna o valor do campo de numeração do Processo. Composto por CompanyId, DocType e DocEntry (este com 10 dígitos, para que dois documentos não deem o mesmo número).
        /// </summary>
        private long GetBatchId()
        {
            return $"{CompanyId}{DocType}{DocEntry:D10}".To<long>();
        }
        #endregion

        #region Nested Types

        /// <summary>
        /// Define Propriedades da tabela
        /// </summary>
        public struct Definition
        {
            /// <summary>
            /// Nome da Tabela
            /// </summary>
            public static readonly string TableName = "Process";
        }

        /// <summary>
        /// Define o nome dos campos da tabela de Aprimorados
        /// </summary>
        public struct FieldsName
        {
            /// <summary>
            /// Numero do Lote
            /// </summary>
            public static readonly string BatchId = "BatchId";
            /// <summary>
            /// Empresa de onde veio o registro
            /// </summary>
            public static readonly string CompanyId = "CompanyId";
            /// <summary>
            /// Tipo de Documento
            /// </summary>
            public static readonly string DocType = "DocType";
            /// <summary>
            /// Número do Documento
            /// </summary>
            public static readonly string DocEntry = "DocEntry";
            /// <summary>
            /// Data de Criação
            /// </summary>
            public static readonly string CreateDate = "CreateDate";
            /// <summary>
            /// Chave da Nota Fiscal Eletrônica
            /// </summary>
            public static readonly string KeyNfe = "KeyNfe";
            /// <summary>
            /// Status da NF-e
            /// </summary>
            public static readonly string StatusId = "StatusId";
            /// <summary>
            /// Indica se o Registro foi gerado manualmente (False) ou de forma automatica (True)
            /// </summary>
            public static readonly string IsManual = "IsManual";
            /// <summary>
            /// Indica se o registro é referente ao cancelamento da NF
            /// </summary>
            public static readonly string IsCanceled = "IsCanceled";
            /// <summary>
            /// Indica se o registro é referente a uma devolução
            /// </summary>
            public static readonly string IsChargeBack = "IsChargeBack";
            /// <summary>
            /// Indica se o registro refere-se a uma Inutilização
            /// </summary>
            public static readonly string IsDisabling = "IsDisabling";
            /// <summary>
            /// Endere4co de entrega
            /// </summary>
            public static readonly string DeliveryAddress = "DeliveryAddress";
            /// <summary>
            /// Número do Protocolo
            /// </summary>
            public static readonly string ProtocolNumber = "ProtocolNumber";
            /// <summary>
            /// Indica se a NF-e foi emitida de forma extemporanea
            /// </summary>
            public static readonly string IsExtemporaneous = "IsExtemporaneous";
            /// <summary>
            /// Modelo Fiscal do Documento
            /// </summary>
            public static readonly string ModelId = "ModelId";
            /// <summary>
            /// Versão do Layout
            /// </summary>
            public static readonly string LayoutVersionId = "LayoutVersionId";
            /// <summary>
            /// Versão do Layout
            /// </summary>
            public static readonly string LayoutVersion = "LayoutVersion";
            /// <summary>
            /// Tipo de Emissão
            /// </summary>
            public static readonly string EmissionTypeId = "EmissionTypeId";
            /// <summary>
            /// Chave da Empresa ou Filial ou Terceiro onde a Mercadoria deve ser retirada na Saída ou Entrada (Ex.: C-123, F-1, T-123)
            /// </summary>
            public static readonly string EntidadeRetiradaId = "EntidadeRetiradaId";
            /// <summary>
            /// Destino da Operação
            /// </summary>
            public static readonly string DestinoOperacao = "DestinoOperacao";
            /// <summary>
            /// E-mail de Cópia, pode englobar todos os parceiros de negócio da nota
            /// </summary>
            public static readonly string EmailCopia = "EmailCopia";
            /// <summary>
            /// Indica se o campo "<vIPIDevol>" será gerado na NF-e (se o IPI for devolvido).
            /// </summary>
            public static readonly string GenerateTagDevolutionIpi = "GenerateTagDevolutionIpi";
            /// <summary>
            /// Indica se o desconto de rodapé irá aparecer no DANFE
            /// </summary>
            public static readonly string NotPrintFooterDisc = "NotPrintFooterDisc";
            /// <summary>
            /// Informações de interesse do Fisco
            /// </summary>
            public static readonly string InfFisco = "InfFisco";
            /// <summary>
            /// Informações Complementares
            /// </summary>
            public static readonly string InfComplementar = "InfComplementar";
            /// <summary>
            /// Indica se a NF deve ser impressa ou não
            /// </summary>
            public static readonly string ExigeImpressao = "ExigeImpressao";
            /// <summary>
            /// Número da Rota ou Transação a ser Utilizado para o processo
            /// </summary>
            public static readonly string NumeroDaRota = "NumeroDaRota";
            /// <summary>
            /// Indica que a NF NÃO será enviada para a SEFAZ de forma automatica
            /// </summary>
            public static readonly string NaoEnviarAutomaticamente = "NaoEnviarAutomaticamente";
            /// <summary>
            /// Indica se o Aprimorado foi atualizado a partir de uma transação no Sistema
            /// </summary>
            public static readonly string AtualizadoViaTrans = "AtualizadoViaTrans";
            /// <summary>
            /// Status do Aprimorado
            /// </summary>
            public static readonly string StatusEventoId = "StatusEventoId";
            /// <summary>
            /// Endereço do Deposito Padrão
            /// </summary>
            public static readonly string EndEntregaPadrao = "EndEntregaPadrao";
            /// <summary>
            /// Abater Desoneração caso o item seja Gratuito
            /// </summary>
            public static readonly string AbaterDesonItemGratuito = "AbaterDesonItemGratuito";
            /// <summary>
            /// Destacar Ipi na NF Futura?
            /// </summary>
            public static readonly string DestacarIpiNfeFutura = "DestacarIpiNfeFutura";
            /// <summary>
            /// Data De Autorização
            /// </summary>
            public static readonly string DataDeAutorizacao = "DataDeAutorizacao";
            /// <summary>
            /// Provedor Sefaz
            /// </summary>
            public static readonly string ProvedorSefazId = "ProvedorSefazId";
            /// <summary>
            /// XML de Envio Assinado
            /// </summary>
            public static readonly string XmlEnvAssinado = "XmlEnvAssinado";
            /// <summary>
            /// XML da RET da Sefaz
            /// </summary>
            public static readonly string XmlSefaz = "XmlSefaz";
            /// <summary>
            /// Tipo De Emissão
            /// </summary>
            public static readonly string TipoDeEmissaoId = "TipoDeEmissaoId";
            /// <summary>
            /// Status do E-mail
            /// </summary>
            public static readonly string EmailStatusId = "EmailStatusId";
            /// <summary>
            /// Recurso para quando o TSS não deve gerar os arquivos XML e PDF.
            /// </summary>
            public static readonly string GerarArquivos = "GerarArquivos";
            /// <summary>
            /// E-Mail dos participantes.
            /// </summary>
            public static readonly string EmailParticipantes = "EmailParticipantes";
            public static readonly string StatusEpecId = "StatusEpecId";
            /// <summary>
            /// Sitação do WebClient
            /// </summary>
            public static readonly string StatusWebClientId = "StatusWebClientId";
            /// <summary>
            /// Chave de Acesso do MDFe
            /// </summary>
            public static readonly string cMDFe = "cMDFe";
            /// <summary>
            /// Dígito verificador MDFe
            /// </summary>
            public static readonly string cDV = "cDV";
            /// <summary>
            /// Tipo de Emissão MDFe
            /// </summary>
            public static readonly string tpEmis = "tpEmis";
            /// <summary>
            /// Justificativa da Entrada em Contingência MDFe
            /// </summary>
            public static readonly string xJust = "xJust";
            /// <summary>
            /// Data e Hora da Entrada em Contingência MDFe
            /// </summary>
            public static readonly string dhCont = "dhCont";
            /// <summary>
            /// Tempo de Envio Automático do XML
            /// </summary>
            public static readonly string TEnvAuto = "TEnvAuto";
            /// <summary>
            /// Tempo de Retorno Automático da SEFAZ
            /// </summary>
            public static readonly string TRetAuto = "TRetAuto";
            /// <summary>
            /// Tempo de Envio de Cancelamento
            /// </summary>
            public static readonly string TEnvCancel = "TEnvCancel";
            /// <summary>
            /// Tempo de Retorno do Cancelamento
            /// </summary>
            public static readonly string TRetCancel = "TRetCancel";
            /// <summary>
            /// Tempo de Envio a Carta de Correção
            /// </summary>
            public static readonly string TEnvCCorrecao = "TEnvCCorrecao";
            /// <summary>
            /// Tempo de Retorno da Carta de Correção da SEFAZ
            /// </summary>
            public static readonly string TRetCCorrecao = "TRetCCorrecao";
            /// <summary>
            /// Tempo de Envio de Inutilização
            /// </summary>
            public static readonly string TEnvInut = "TEnvInut";
            /// <summary>
            /// Tempo de Retorno da Inutilização
            /// </summary>
            public static readonly string TRetInut = "TRetInut";
            /// <summary>
            /// (Re)Criar DANFe
            /// </summary>
            public static readonly string RecriarDanfe = "RecriarDanfe";
            /// <summary>
            /// Emails enviados pelo sistema
            /// </summary>
            public static readonly string EmailsEnviados = "EmailsEnviados";
            /// <summary>
            /// Indica se a DF-e é de serviço ou não
            /// </summary>
            public static readonly string IsService = "IsService";
            public static readonly string CreditoPresumidoAutorizado = "CreditoPresumidoAutorizado";
            /// <summary>
            /// Não Destacar as Tags <pCredPresumido> e <vCredPresumido>
            /// </summary>
            public static readonly string NaoDestacarTagPcVcPresumido = "NaoDestacarTagPcVcPresumido";
            /// <summary>
            /// Importação.ImpressoraStatus - Identifica quando a NF-e está impressa ou não no momento da importação
            ///                               a nota será gerada com status necessitando impressão.
            ///                               Sera inserido no campo de observação do campo impressa nota "Imprimir NF-e na transação de cancelamento".
            /// </summary>
            public static readonly string StatusImpressao = "StatusImpressaoDaNfe";
            /// <summary>
            /// Status De Transmissão
            /// </summary>
            public static readonly string StatusDeTransmissaoId = "StatusDeTransmissaoId";
            /// <summary>
            /// Registra a última alocação do Aprimorado
            /// </summary>
            public static readonly string UltimaAlocacao = "UltimaAlocacao";
            /// <summary>
            /// Tempo de Reenvio Automático em caso de SCAN.
            /// </summary>
            public static readonly string TReEnvAuto = "TReEnvAuto";
            /// <summary>
            /// Serviço que alocou o registro.
            /// </summary>
            public static readonly string Servico = "Servico";
            /// <summary>
            /// Número da Fila Utilizada na Alocação
            /// </summary>
            public static readonly string FilaDeEnvio = "FilaDeEnvio";
            /// <summary>
            /// Tipo de Emissão NFC-e.
            /// </summary>
            public static readonly string TpEmissaoNfce = "TpEmissaoNfce";
            /// <summary>
            /// Token de Reserva
            /// </summary>
            public static readonly string TokenReserva = "TokenReserva";
            /// <summary>
            /// No caso de item gratuito nao considerar o desconto do item na formação do pDifICMS.
            /// </summary>
            public static readonly string NaoConsiderarDescontoItemGratuito = "NaoConsiderarDescontoItemGratuito";

            /// <summary>
            /// Tipo de Nota de Crédito
            /// </summary>
            public static readonly string TipoDeNotaDeCredito = "TipoDeNotaDeCredito";

            /// <summary>
            /// Tipo de Nota de Débito
            /// </summary>
            public static readonly string TipoDeNotaDeDebito = "TipoDeNotaDeDebito";

            /// <summary>
            /// Referencia documento no XML (NFref)
            /// </summary>
            public static readonly string ReferenciaDocumentoNoXml = "ReferenciaDocumentoNoXml";
        }

        /// <summary>
        /// Define a descrição dos campos da tabela de Aprimorados.
        /// </summary>
        public struct FieldsDescription
        {
            /// <summary>
            /// Numero do Lote
            /// </summary>
            public static readonly string BatchId = "N° do Lote";
            /// <summary>
            /// Empresa de onde veio o registro
            /// </summary>
            public static readonly string CompanyId = "ID Da Entidade";
            /// <summary>
            /// Tipo de Documento
            /// </summary>
            public static readonly string DocType = "Documento";
            /// <summary>
            /// Número do Documento
            /// </summary>
            public static readonly string DocEntry = "N° do Documento";
            /// <summary>
            /// Data de Criação
            /// </summary>
            public static readonly string CreateDate = "Data de Criação";
            /// <summary>
            /// Chave da Nota Fiscal Eletrônica
            /// </summary>
            public static readonly string KeyNfe = "Chave da Nfe";
            /// <summary>
            /// Status da NF-e
            /// </summary>
            public static readonly string StatusId = "Status";
            /// <summary>
            /// Indica se o Registro foi gerado manualmente (False) ou de forma automatica (True)
            /// </summary>
            public static readonly string IsManual = "Manual";
            /// <summary>
            /// Indica se o registro é referente ao cancelamento da NF
            /// </summary>
            public static readonly string IsCanceled = "IsCanceled";
            /// <summary>
            /// Indica se o registro é referente a uma devolução
            /// </summary>
            public static readonly string IsChargeBack = "IsChargeBack";
            /// <summary>
            /// Indica se o registro refere-se a uma Inutilização
            /// </summary>
            public static readonly string IsDisabling = "IsDisabling";
            /// <summary>
            /// Endere4co de Entrega
            /// </summary>
            public static readonly string DeliveryAddress = "DeliveryAddress";
            /// <summary>
            /// Número do Protocolo
            /// </summary>
            public static readonly string ProtocolNumber = "N° Protocolo";
            /// <summary>
            /// Indica se a NF-e foi emitida de forma extemporanea
            /// </summary>
            public static readonly string IsExtemporaneous = "IsExtemporaneous";
            /// <summary>
            /// Modelo Fiscal do Documento
            /// </summary>
            public static readonly string ModelId = "Modelo Fiscal";
            /// <summary>
            /// Versão do Layout
            /// </summary>
            public static readonly string LayoutVersionId = "Versão do Layout";
            /// <summary>
            /// Versão do Layout
            /// </summary>
            public static readonly string LayoutVersion = "Versão do Layout";
            /// <summary>
            /// Tipo de Emissão
            /// </summary>
            public static readonly string EmissionTypeId = "Tipo de Emissão";
            /// <summary>
            /// Chave da Empresa ou Filial ou Terceiro onde a Mercadoria deve ser retirada na Saída ou Entrada (Ex.: C-123, F-1, T-123)
            /// </summary>
            public static readonly string EntidadeRetiradaId = "Entidade para local de retirada";
            /// <summary>
            /// Destino da Operação
            /// </summary>
            public static readonly string DestinoOperacao = "Destino da Operação";
            /// <summary>
            /// E-mail de Cópia, pode englobar todos os parceiros de negócio da nota
            /// </summary>
            public static readonly string EmailCopia = "EmailCopia";
            /// <summary>
            /// Indica se o campo "<vIPIDevol>" será gerado na NF-e (se o IPI for devolvido).
            /// </summary>
            public static readonly string GenerateTagDevolutionIpi = "Gerar Tag de Devolução de IPI";
            /// <summary>
            /// Indica se o desconto de rodapé irá aparecer no DANFE
            /// </summary>
            public static readonly string NotPrintFooterDisc = "Não Destacar o Desconto de Rodapé";
            /// <summary>
            /// Informações de interesse do Fisco
            /// </summary>
            public static readonly string InfFisco = "InfFisco";
            /// <summary>
            /// Informações Complementares
            /// </summary>
            public static readonly string InfComplementar = "InfComplementar";
            /// <summary>
            /// Indica se a NF deve ser impressa ou não
            /// </summary>
            public static readonly string ExigeImpressao = "Exige NF Impressa";
            /// <summary>
            /// Número da Rota ou Transação a ser Utilizado para o processo
            /// </summary>
            public static readonly string NumeroDaRota = "N° da Rota";
            /// <summary>
            /// Indica que a NF NÃO será enviada para a SEFAZ de forma automatica
            /// </summary>
            public static readonly string NaoEnviarAutomaticamente = "Não Enviar Automaticamente";
            /// <summary>
            /// Indica se o Aprimorado foi atualizado a partir de uma transação no Sistema
            /// </summary>
            public static readonly string AtualizadoViaTrans = "Atualização via TRANSACTION";
            /// <summary>
            /// Status do Evento de Epec.
            /// </summary>
            public static readonly string StatusEventoId = "Status do Evento";
            /// <summary>
            /// Endereço do Deposito Padrão
            /// </summary>
            public static readonly string EndEntregaPadrao = "End. Entrega";
            /// <summary>
            /// Abater Desoneração caso o item seja Gratuito
            /// </summary>
            public static readonly string AbaterDesonItemGratuito = "Abater Desoneração quando o item for Gratuito";
            /// <summary>
            /// Destacar Ipi na NF Futura?
            /// </summary>
            public static readonly string DestacarIpiNfeFutura = "Destacar IPI na NF Futura?";
            /// <summary>
            /// Data De Autorização
            /// </summary>
            public static readonly string DataDeAutorizacao = "Data De Autorização";
            /// <summary>
            /// Provedor Sefaz
            /// </summary>
            public static readonly string ProvedorSefazId = "Provedor SEFAZ";
            /// <summary>
            /// XML de Envio Assinado
            /// </summary>
            public static readonly string XmlEnvAssinado = "XML de Envio Assinado";
            /// <summary>
            /// XML da RET da Sefaz
            /// </summary>
            public static readonly string XmlSefaz = "XML Sefaz";
            /// <summary>
            /// Tipo De Emissão
            /// </summary>
            public static readonly string TipoDeEmissaoId = "Tipo De Emissão";
            /// <summary>
            /// Status do E-mail
            /// </summary>
            public static readonly string EmailStatusId = "Status do E-mail";
            /// <summary>
            /// Indica se a nota deve ser gerada em PDF e XML.
            /// </summary>
            public static readonly string GerarArquivos = "Gerar Arquivos";
            /// <summary>
            /// E-Mail dos participantes.
            /// </summary>
            public static readonly string EmailParticipantes = "E-mail dos participantes";
            /// <summary>
            /// Situação EPEC
            /// </summary>
            public static readonly string StatusEpecId = "Situação EPEC";
            /// <summary>
            /// Sitação do WebClient
            /// </summary>
            public static readonly string StatusWebClientId = "Situação WebClient";
            /// <summary>
            /// Chave de Acesso do MDFe
            /// </summary>
            public static readonly string cMDFe = "cMDFe";
            /// <summary>
            /// Dígito verificador MDFe
            /// </summary>
            public static readonly string cDV = "cDV";
            /// <summary>
            /// Tipo de Emissão MDFe
            /// </summary>
            public static readonly string tpEmis = "tpEmis";
            /// <summary>
            /// Justificativa da Entrada em Contingência MDFe
            /// </summary>
            public static readonly string xJust = "xJust";
            /// <summary>
            /// Data e Hora da Entrada em Contingência MDFe
            /// </summary>
            public static readonly string dhCont = "dhCont";
            /// <summary>
            /// Tempo de Envio Automático do XML
            /// </summary>
            public static readonly string TEnvAuto = "TEnvAuto";
            /// <summary>
            /// Tempo de Retorno Automático da SEFAZ
            /// </summary>
            public static readonly string TRetAuto = "TRetAuto";
            /// <summary>
            /// Tempo de Envio de Cancelamento
            /// </summary>
            public static readonly string TEnvCancel = "TEnvCancel";
            /// <summary>
            /// Tempo de Retorno do Cancelamento
            /// </summary>
            public static readonly string TRetCancel = "TRetCancel";
            /// <summary>
            /// Tempo de Envio a Carta de Correção
            /// </summary>
            public static readonly string TEnvCCorrecao = "TEnvCCorrecao";
            /// <summary>
            /// Tempo de Retorno da Carta de Correção da SEFAZ
            /// </summary>
            public static readonly string TRetCCorrecao = "TRetCCorrecao";
            /// <summary>
            /// Tempo de Envio de Inutilização
            /// </summary>
            public static readonly string TEnvInut = "TEnvInut";
            /// <summary>
            /// Tempo de Retorno da Inutilização
            /// </summary>
            public static readonly string TRetInut = "TRetInut";
            /// <summary>
            /// (Re)Criar DANFe
            /// </summary>
            public static readonly string RecriarDanfe = "(Re)Criar DANFe";
            /// <summary>
            /// Emails enviados pelo sistema
            /// </summary>
            public static readonly string EmailsEnviados = "EmailsEnviados";
            /// <summary>
            /// Indica se a DF-e é de serviço ou não
            /// </summary>
            public static readonly string IsService = "IsService";
            public static readonly string CreditoPresumidoAutorizado = "CreditoPresumidoAutorizado";
            /// <summary>
            /// Não Destacar as Tags <pCredPresumido> e <vCredPresumido>
            /// </summary>
            public static readonly string NaoDestacarTagPcVcPresumido = "Não Destacar as Tags <pCredPresumido> e <vCredPresumido>";
            /// <summary>
            /// Importação.ImpressoraStatus - Identifica quando a NF-e está impressa ou não no momento da importação
            ///                               a nota será gerada com status necessitando impressão.
            ///                               Sera inserido no campo de observação do campo impressa nota "Imprimir NF-e na transação de cancelamento".
            /// </summary>
            public static readonly string StatusImpressao = "Status impressão";
            /// <summary>
            /// Status De Transmissão
            /// </summary>
            public static readonly string StatusDeTransmissaoId = "Status De Transmissão";
            /// <summary>
            /// Registra a última alocação do Aprimorado
            /// </summary>
            public static readonly string UltimaAlocacao = "Última Alocação";
            /// <summary>
            /// Tempo de Reenvio Automático em caso de SCAN.
            /// </summary>
            public static readonly string TReEnvAuto = "TReEnvAuto";
            /// <summary>
            /// Serviço que alocou o registro.
            /// </summary>
            public static readonly string Servico = "Serviço";
            /// <summary>
            /// Número da Fila Utilizada na Alocação
            /// </summary>
            public static readonly string FilaDeEnvio = "FilaDeEnvio";
            /// <summary>
            /// Token de Reserva
            /// </summary>
            public static readonly string TokenReserva = "Token de Reserva";
            /// <summary>
            /// No caso de item gratuito nao considerar o desconto do item na formação do pDifICMS.
            /// </summary>
            public static readonly string NaoConsiderarDescontoItemGratuito = "NaoConsiderarDescontoItemGratuito";
            /// <summary>
            /// Tipo de Nota de Crédito
            /// </summary>
            public static readonly string TipoDeNotaDeCredito = "Tipo de Nota de Crédito";
            /// <summary>
            /// Tipo de Nota de Débito
            /// </summary>
            public static readonly string TipoDeNotaDeDebito = "Tipo de Nota de Débito";
            public static readonly string ReferenciaDocumentoNoXml = "Referencia documento no XML (NFref)";
        }
        #endregion

        #region Properties

        /// <summary>
        /// Numero do Lote
        /// </summary>
        public long BatchId
        {
            get { return m_BatchId.GetInt64(); }
            set { m_BatchId.Value = value; }
        }

        /// <summary>
        /// Empresa de onde veio o registro
        /// </summary>
        public int CompanyId
        {
            get { return m_CompanyId.GetInt32(); }
            set { m_CompanyId.Value = value; }
        }

        /// <summary>
        /// Tipo de Documento
        /// </summary>
        public int DocType
        {
            get { return m_DocType.GetInt32(); }
            set { m_DocType.Value = value; }
        }

        /// <summary>
        /// Tipo de Documento
        /// </summary>
        public eDocumentObjectType DocTypeEnum
        {
            get { return (eDocumentObjectType)DocType; }
            set { DocType = value.To<int>(); }
        }

        /// <summary>
        /// Número do Documento
        /// </summary>
        public int DocEntry
        {
            get { return m_DocEntry.GetInt32(); }
            set { m_DocEntry.Value = value; }
        }

        /// <summary>
        /// Data de Criação
        /// </summary>
        public DateTime CreateDate
        {
            get { return m_CreateDate.GetDateTime(); }
            set { m_CreateDate.Value = value; }
        }

        /// <summary>
        /// Chave da Nota Fiscal Eletrônica
        /// </summary>
        public string KeyNfe
        {
            get { return m_KeyNfe.GetString(); }
            set { m_KeyNfe.Value = value; }
        }

        /// <summary>
        /// Status da NF-e
        /// </summary>
        public int StatusId
        {
            get { return m_StatusId.GetInt32(); }
            set { m_StatusId.Value = value; }
        }
        /// <summary>
        /// Status da NF-e
        /// </summary>
        public ProcessStatusEnum StatusIdEnum
        {
            get { return (ProcessStatusEnum)StatusId; }
            set { StatusId = value.To<int>(); }
        }
        /// <summary>
        /// Indica se o Registro foi gerado manualmente (False) ou de forma automatica (True)
        /// </summary>
        public bool IsManual
        {
            get { return m_IsManual.GetBoolean(); }
            set { m_IsManual.Value = value; }
        }

        /// <summary>
        /// Indica se o registro é referente ao cancelamento da NF
        /// </summary>
        public bool IsCanceled
        {
            get { return m_IsCanceled.GetBoolean(); }
            set { m_IsCanceled.Value = value; }
        }

        /// <summary>
        /// Indica se o registro é referente a uma devolução
        /// </summary>
        public bool IsChargeBack
        {
            get { return m_IsChargeBack.GetBoolean(); }
            internal set { m_IsChargeBack.Value = value; }
        }

        /// <summary>
        /// Indica se o registro refere-se a uma Inutilização
        /// </summary>
        public bool IsDisabling
        {
            get { return m_IsDisabling.GetBoolean(); }
            set { m_IsDisabling.Value = value; }
        }

        /// <summary>
        /// Endere4co de entrega
        /// </summary>
        public string DeliveryAddres
        {
            get { return m_DeliveryAddress.GetString(); }
            set { m_DeliveryAddress.Value = value; }
        }

        /// <summary>
        /// Número do Protocolo
        /// </summary>
        public string ProtocolNumber
        {
            get { return m_ProtocolNumber.GetString(); }
            set { m_ProtocolNumber.Value = value; }
        }

        /// <summary>
        /// Indica se a NF-e foi emitida de forma extemporanea
        /// </summary>
        public bool IsExtemporaneous
        {
            get { return m_IsExtemporaneous.GetBoolean(); }
            set { m_IsExtemporaneous.Value = value; }
        }

        /// <summary>
        /// Modelo Fiscal do Documento
        /// </summary>
        public string ModelId
        {
            get { return m_ModelId.GetString(); }
            set { m_ModelId.Value = value; }
        }

        /// <summary>
        /// Versão do Layout
        /// </summary>
        public int LayoutVersionId
        {
            get { return m_LayoutVersionId.GetInt32(); }
            set { m_LayoutVersionId.Value = value; }
        }

        /// <summary>
        /// Versão do Layout
        /// </summary>
        public LayoutVersionEnum LayoutVersionEnum
        {
            get { return (LayoutVersionEnum)LayoutVersionId; }
            set { LayoutVersionId = value.To<int>(); }
        }

        /// <summary>
        /// Versão do Layout
        /// </summary>
        public string LayoutVersion
        {
            get { return m_LayoutVersion.GetString(); }
            set { m_LayoutVersion.Value = value; }
        }

        /// <summary>
        /// Tipo de Emissão
        /// </summary>
        public int EmissionTypeId
        {
            get { return m_EmissionTypeId.GetInt32(); }
            set { m_EmissionTypeId.Value = value; }
        }

        /// <summary>
        /// Chave da Empresa ou Filial ou Terceiro onde a Mercadoria deve ser retirada na Saída ou Entrada (Ex.: C-123, F-1, T-123)
        /// </summary>
        public int EntidadeRetiradaId
        {
            get { return m_EntidadeRetiradaId.GetInt32(); }
            set { m_EntidadeRetiradaId.Value = value; }
        }

        /// <summary>
        /// Destino da Operação
        /// </summary>
        public int DestinoOperacao
        {
            get { return m_DestinoOperacao.GetInt32(); }
            set { m_DestinoOperacao.Value = value; }
        }

        /// <summary>
        /// E-mail de Cópia, pode englobar todos os parceiros de negócio da nota
        /// </summary>
        public string EmailCopia
        {
            get { return m_EmailCopia.GetString(); }
            set { m_EmailCopia.Value = value; }
        }

        /// <summary>
        /// Indica se o campo "<vIPIDevol>" será gerado na NF-e (se o IPI for devolvido).
        /// </summary>
        public bool GenerateTagDevolutionIpi
        {
            get { return m_GenerateTagDevolutionIpi.GetBoolean(); }
            set { m_GenerateTagDevolutionIpi.Value = value; }
        }

        /// <summary>
        /// Indica se o desconto de rodapé irá aparecer no DANFE
        /// </summary>
        public bool NotPrintFooterDisc
        {
            get { return m_NotPrintFooterDisc.GetBoolean(); }
            set { m_NotPrintFooterDisc.Value = value; }
        }

        /// <summary>
        /// Informações de interesse do Fisco
        /// </summary>
        public string InfFisco
        {
            get { return m_InfFisco.GetString(); }
            set { m_InfFisco.Value = value; }
        }

        /// <summary>
        /// Informações Complementares
        /// </summary>
        public string InfComplementar
        {
            get { return m_InfComplementar.GetString(); }
            set { m_InfComplementar.Value = value; }
        }

        /// <summary>
        /// Indica se a NF deve ser impressa ou não
        /// </summary>
        public bool ExigeImpressao
        {
            get { return m_ExigeImpressao.GetBoolean(); }
            set { m_ExigeImpressao.Value = value; }
        }

        /// <summary>
        /// Número da Rota ou Transação a ser Utilizado para o processo
        /// </summary>
        public string NumeroDaRota
        {
            get { return m_NumeroDaRota.GetString(); }
            set { m_NumeroDaRota.Value = value; }
        }

        /// <summary>
        /// Indica que a NF NÃO será enviada para a SEFAZ de forma automatica
        /// </summary>
        public bool NaoEnviarAutomaticamente
        {
            get { return m_NaoEnviarAutomaticamente.GetBoolean(); }
            set { m_NaoEnviarAutomaticamente.Value = value; }
        }

        /// <summary>
        /// Indica se o Aprimorado foi atualizado a partir de uma transação no Sistema
        /// </summary>
        public bool AtualizadoViaTrans
        {
            get { return m_AtualizadoViaTrans.GetBoolean(); }
            set { m_AtualizadoViaTrans.Value = value; }
        }

        /// <summary>
        /// Status do Aprimorado
        /// </summary>
        public int StatusEventoId
        {
            get { return m_StatusEventoId.GetInt32(); }
            set { m_StatusEventoId.Value = value; }
        }

        /// <summary>
        /// Endereço do Deposito Padrão
        /// </summary>
        public string EndEntregaPadrao
        {
            get { return m_EndEntregaPadrao.GetString(); }
            set { m_EndEntregaPadrao.Value = value; }
        }

        /// <summary>
        /// Status do Aprimorado
        /// </summary>
        public ProcessStatusEnum StatusEventoIdEnum
        {
            get { return (ProcessStatusEnum)StatusEventoId; }
            set { StatusEventoId = value.To<int>(); }
        }

        /// <summary>
        /// Abater Desoneração caso o item seja Gratuito
        /// </summary>
        public bool AbaterDesonItemGratuito
        {
            get { return m_AbaterDesonItemGratuito.GetBool(); }
            set { m_AbaterDesonItemGratuito.Value = value; }
        }
        /// <summary>
        /// Destacar Ipi na NF Futura?
        /// </summary>
        public bool DestacarIpiNfeFutura
        {
            get { return m_DestacarIpiNfeFutura.GetBool(); }
            set { m_DestacarIpiNfeFutura.Value = value; }
        }

        /// <summary>
        /// Provedor Sefaz
        /// </summary>
        public int ProvedorSefazId
        {
            get { return m_ProvedorSefazId.GetInt32(); }
            set { m_ProvedorSefazId.Value = value; }
        }

        /// <summary>
        /// Provedor Sefaz
        /// </summary>
        public ProvedorSefazEnum ProvedorSefazIdEnum
        {
            get { return (ProvedorSefazEnum)ProvedorSefazId; }
            set { ProvedorSefazId = value.To<int>(); }
        }

        /// <summary>
        /// Data De Autorização
        /// </summary>
        public DateTime DataDeAutorizacao
        {
            get { return m_DataDeAutorizacao.GetDateTime(); }
            set { m_DataDeAutorizacao.Value = value; }
        }

        /// <summary>
        /// XML de Envio Assinado
        /// </summary>
        public byte[] XmlEnvAssinado
        {
            get { return m_XmlEnvAssinado.Value as byte[] ?? new byte[0]; ; }
            set { m_XmlEnvAssinado.Value = value; }
        }

        /// <summary>
        /// XML da RET da Sefaz
        /// </summary>
        public byte[] XmlSefaz
        {
            get { return m_XmlSefaz.Value as byte[] ?? new byte[0]; }
            set { m_XmlSefaz.Value = value; }
        }

        /// <summary>
        /// Tipo De Emissão
        /// </summary>
        public int TipoDeEmissaoId
        {
            get { return m_TipoDeEmissaoId.GetInt32(); }
            set { m_TipoDeEmissaoId.Value = value; }
        }

        /// <summary>
        /// Tipo De Emissão
        /// </summary>
        public TipoDeEmissaoNfeNfceEnum TipoDeEmissaoIdEnum
        {
            get { return (TipoDeEmissaoNfeNfceEnum)TipoDeEmissaoId; }
            set { TipoDeEmissaoId = value.To<int>(); }
        }

        /// <summary>
        /// Status do E-mail
        /// </summary>
        public int EmailStatusId
        {
            get { return m_EmailStatusId.GetInt32(); }
            set { m_EmailStatusId.Value = value; }
        }

        /// <summary>
        /// Status do E-mail
        /// </summary>
        public EnvioDeEmailStatusEnum EmailStatusIdEnum
        {
            get { return (EnvioDeEmailStatusEnum)EmailStatusId; }
            set { EmailStatusId = value.To<int>(); }
        }


        /// <summary>
        /// Indica se a nota deve ser gerada em PDF e XML.
        /// </summary>
        public bool GerarArquivos
        {
            get { return m_GerarArquivos.GetBool(); }
            set { m_GerarArquivos.Value = value; }
        }

        /// <summary>
        /// E-Mail dos participantes.
        /// </summary>
        public string EmailParticipantes
        {
            get { return m_EmailParticipantes.GetString(); }
            set { m_EmailParticipantes.Value = value; }
        }

        #region MDFe

        /// <summary>
        /// Chave da NFe do Conhecimento
        /// </summary>
        public string cMDFe
        {
            get { return m_cMDFe.GetString(); }
            set { m_cMDFe.Value = value; }
        }
        /// <summary>
        /// Dígito de Controle
        /// </summary>
        public string cDV
        {
            get { return m_cDV.GetString(); }
            set { m_cDV.Value = value; }
        }
        /// <summary>
        /// Tipo de Emissão MDF-e
        /// </summary>
        public int tpEmis
        {
            get { return m_tpEmis.GetInt32(); }
            set { m_tpEmis.Value = value; }
        }
        #endregion

        public int StatusEpecId
        {
            get { return m_StatusEpecId.GetInt32(); }
            set { m_StatusEpecId.Value = value; }
        }
        public StatusEpecEnum StatusEpecIdEnum
        {
            get { return (StatusEpecEnum)StatusEpecId; }
            set { StatusEpecId = value.To<int>(); }
        }
        
        /// <summary>
        /// Sitação do WebClient
        /// </summary>
        public int StatusWebClientId
        {
            get { return m_StatusWebClientId.GetInt32(); }
            set { m_StatusWebClientId.Value = value; }
        }
        public StatusWebClientEnum StatusWebClientIdEnum
        {
            get { return (StatusWebClientEnum)StatusWebClientId; }
            set { StatusWebClientId = value.To<int>(); }
        }
        
        /// <summary>
        /// Justificativa da Entrada em Contingência
        /// </summary>
        public string xJust
        {
            get { return m_xJust.GetString(); }
            set { m_xJust.Value = value; }
        }

        /// <summary>
        /// Data e Hora da Entrada em Contingência
        /// </summary>
        public DateTime dhCont
        {
            get { return m_dhCont.GetDateTime(); }
            set { m_dhCont.Value = value; }
        }
        
        #region ............ Propriedades de Medidores de Tempo de Processamento das ações ............

        /// <summary>
        /// Tempo de Envio Automático do XML
        /// </summary>
        public int TEnvAuto
        {
            get { return m_TEnvAuto.GetInt32(); }
            set { m_TEnvAuto.Value = value; }
        }

        /// <summary>
        /// Tempo de Reenvio Automático em caso de SCAN.
        /// </summary>
        public int TReEnvAuto
        {
            get { return m_TReEnvAuto.GetInt32(); }
            set { m_TReEnvAuto.Value = value; }
        }

        /// <summary>
        /// Tempo de Retorno Automático da SEFAZ
        /// </summary>
        public int TRetAuto
        {
            get { return m_TRetAuto.GetInt32(); }
            set { m_TRetAuto.Value = value; }
        }

        /// <summary>
        /// Tempo de Envio de Cancelamento
        /// </summary>
        public int TEnvCancel
        {
            get { return m_TEnvCancel.GetInt32(); }
            set { m_TEnvCancel.Value = value; }
        }

        /// <summary>
        /// Tempo de Retorno do Cancelamento
        /// </summary>
        public int TRetCancel
        {
            get { return m_TRetCancel.GetInt32(); }
            set { m_TRetCancel.Value = value; }
        }

        /// <summary>
        /// Tempo de Envio a Carta de Correção
        /// </summary>
        public int TEnvCCorrecao
        {
            get { return m_TEnvCCorrecao.GetInt32(); }
            set { m_TEnvCCorrecao.Value = value; }
        }

        /// <summary>
        /// Tempo de Retorno da Carta de Correção da SEFAZ
        /// </summary>
        public int TRetCCorrecao
        {
            get { return m_TRetCCorrecao.GetInt32(); }
            set { m_TRetCCorrecao.Value = value; }
        }

        /// <summary>
        /// Tempo de Envio de Inutilização
        /// </summary>
        public int TEnvInut
        {
            get { return m_TEnvInut.GetInt32(); }
            set { m_TEnvInut.Value = value; }
        }

        /// <summary>
        /// Tempo de Retorno da Inutilização
        /// </summary>
        public int TRetInut
        {
            get { return m_TRetInut.GetInt32(); }
            set { m_TRetInut.Value = value; }
        }

        #endregion /// ............ Propriedades de Medidores de Tempo de Processamento das ações ............

        /// <summary>
        /// (Re)Criar DANFe
        /// </summary>
        public bool RecriarDanfe
        {
            get { return m_RecriarDanfe.GetBoolean(); }
            set { m_RecriarDanfe.Value = value; }
        }

        /// <summary>
        /// Emails enviados pelo sistema
        /// </summary>
        public string EmailsEnviados
        {
            get { return m_EmailsEnviados.GetString(); }
            set { m_EmailsEnviados.Value = value; }
        }

        /// <summary>
        /// Indica se a DF-e é de serviço ou não
        /// </summary>
        public bool IsService
        {
            get { return m_IsService.GetBoolean(); }
            set { m_IsService.Value = value; }
        }
        
        public bool CreditoPresumidoAutorizado
        {
            get { return m_CreditoPresumidoAutorizado.GetBoolean(); }
            set { m_CreditoPresumidoAutorizado.Value = value; }
        }

        /// <summary>
        /// Não Destacar as Tags <pCredPresumido> e <vCredPresumido>
        /// </summary>
        public bool NaoDestacarTagPcVcPresumido
        {
            get { return m_NaoDestacarTagPcVcPresumido.GetBoolean(); }
            set { m_NaoDestacarTagPcVcPresumido.Value = value; }
        }

        /// <summary>
        /// Importação.ImpressoraStatus - Identifica quando a NF-e está impressa ou não no momento da importação
        ///                               a nota será gerada com status necessitando impressão.
        ///                               Sera inserido no campo de observação do campo impressa nota "Imprimir NF-e na transação de cancelamento".
        /// </summary>
        public int StatusImpressao
        {
            get { return m_StatusImpressao.GetInt32(); }
            set { m_StatusImpressao.Value = value; }
        }

        /// <summary>
        /// Importação.ImpressoraStatus - Identifica quando a NF-e está impressa ou não no momento da importação
        ///                               a nota será gerada com status necessitando impressão.
        ///                               Sera inserido no campo de observação do campo impressa nota "Imprimir NF-e na transação de cancelamento".
        /// </summary>
        public StatusImpressaoEnum StatusImpressaoEnum
        {
            get { return (StatusImpressaoEnum)StatusImpressao; }
            set { m_StatusImpressao.Value = value; }
        }

        /// <summary>
        /// Status De Transmissão
        /// </summary>
        public int StatusDeTransmissaoId
        {
            get { return m_StatusDeTransmissaoId.GetInt32(); }
            set { m_StatusDeTransmissaoId.Value = value; }
        }

        /// <summary>
        /// Status De Transmissão
        /// </summary>
        public ProcessStatusEnum StatusDeTransmissaoIdEnum
        {
            get { return (ProcessStatusEnum)StatusDeTransmissaoId; }
            set { StatusDeTransmissaoId = value.To<int>(); }
        }

        /// <summary>
        /// Registra a última alocação do Aprimorado
        /// </summary>
        public DateTime UltimaAlocacao
        {
            get { return m_UltimaAlocacao.GetDateTime(); }
            set { m_UltimaAlocacao.Value = value; }
        }

        /// <summary>
        /// Serviço que alocou o registro.
        /// </summary>
        public string Servico
        {
            get { return m_Servico.GetString(); }
            set { m_Servico.Value = value; }
        }

        /// <summary>
        /// Número da Fila Utilizada na Alocação
        /// </summary>
        public int FilaDeEnvio
        {
            get { return m_FilaDeEnvio.GetInt32(); }
            set { m_FilaDeEnvio.Value = value; }
        }

        /// <summary>
        /// Token de Reserva
        /// </summary>
        public string TokenReserva
        {
            get { return m_TokenReserva.GetString(); }
            set { m_TokenReserva.Value = value; }
        }

        /// <summary>
        /// No caso de item gratuito nao considerar o desconto do item na formação do pDifICMS.
        /// </summary>
        public bool NaoConsiderarDescontoItemGratuito
        {
            get { return m_NaoConsiderarDescontoItemGratuito.GetBoolean(); }
            set { m_NaoConsiderarDescontoItemGratuito.Value = value; }
        }
        /// <summary>
        /// Tipo de Nota de Crédito
        /// </summary>
        public string TipoDeNotaDeCredito
        {
            get { return m_TipoDeNotaDeCredito.GetString(); }
            set { m_TipoDeNotaDeCredito.Value = value; }
        }
        /// <summary>
        /// Tipo de Nota de Débito
        /// </summary>
        public string TipoDeNotaDeDebito
        {
            get { return m_TipoDeNotaDeDebito.GetString(); }
            set { m_TipoDeNotaDeDebito.Value = value; }
        }

        /// <summary>
        /// Referencia documento no XML (NFref)
        /// </summary>
        public bool ReferenciaDocumentoNoXml
        {
            get { return m_ReferenciaDocumentoNoXml.GetBoolean(); }
            set { m_ReferenciaDocumentoNoXml.Value = value; }
        }
        #endregion
        #region Methods

        public bool IsAutorized() => StatusIdEnum == ProcessStatusEnum.Authorized;
        public bool IsAutorizedEpec() => StatusIdEnum == ProcessStatusEnum.AuthorizedEpec;
        public bool IsAutorizedCanceled() => StatusIdEnum == ProcessStatusEnum.Canceled;
        public bool IsCanceledProcess() => IsCanceled;
        public bool IsSendProcess() => IsCanceled == false && IsChargeBack == false && IsDisabling == false;
        public bool IsSendChargeBack() => IsChargeBack;
        public bool ProcessarArquivosDeRetorno() => GerarArquivos;
        public bool DeveRecriarDanfe() => RecriarDanfe;
        public bool IsEmissaoContigenciaNfce() => tpEmis == 9 && ModelId == ((short)65).To<string>();
        #endregion
    }
}
