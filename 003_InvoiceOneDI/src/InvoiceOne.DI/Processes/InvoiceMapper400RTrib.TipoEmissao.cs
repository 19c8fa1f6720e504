/*
 * Turns a fiscal note's emission mode into the NF-e emission-type enum, decides whether to
 * suppress e-mail for return notes, and keeps a table of SEFAZ status codes up to date. The e-mail
 * policy opens the zipped SEFAZ XML stored on a process and searches it for a finality tag. The
 * status-code table is seeded from an embedded pipe-delimited resource right after the table is
 * created. AtualizarCodigosDeSituacaoSefaz can then be run to add or correct a few specific codes.
 * The remaining classes only carry data and hold no logic.
 */
using InvoiceOne.DI.Models;
using InvoiceOne.DI.Settings;
using Nfe_400_RTrib;
using System;
using System.Collections.Generic;
using System.Linq;
using TaxOne.DI.Entidades;
using TaxOne.Tipos;

namespace InvoiceOne.DI.Processes
{
    public partial class InvoiceMapper400RTrib : IInvoiceMapper
    {
        /// <summary>
        /// These static instances are created once, when the type is first used, and every mapper
        /// instance shares them.
        /// </summary>
        private static readonly FileService FileService = new FileService();
        private static readonly XmlSerializer<TEnviNFe> enviXmlSerializer = new XmlSerializer<TEnviNFe>();
        private static readonly XmlSerializer<TNfeProc> procSerializer = new XmlSerializer<TNfeProc>();
        private static readonly FormatacaoDeFusoHorario _formatarDeFusoHorario = new FormatacaoDeFusoHorario();

        /// <summary>
        /// NFC-e and NF-e use separate source enums, so each has its own reachable targets. For
        /// example, ContingenciaOfflineNFCe maps to Item7, but an NF-e can never yield Item7, and
        /// an NFC-e can never yield Item2 or Item6. Any value without a case falls through to
        /// default and silently becomes Item1, the same result as Normal.
        /// </summary>
        public TNFeInfNFeIdeTpEmis GetTipoEmissao(NotaFiscal notaFiscal)
        {
            // Only the enum matching this flag is read; the other emission-type property is
            // ignored.
            if (notaFiscal.Opcoes.IsNfce)
            {
                switch (notaFiscal.TipoEmissaoNfce)
                {
                    case EmissionTypeNfceEnum.Normal:
                        return TNFeInfNFeIdeTpEmis.Item1;
                    case EmissionTypeNfceEnum.ContigenciaEpec:
                        return TNFeInfNFeIdeTpEmis.Item3;
                    case EmissionTypeNfceEnum.ContingenciaFSDA:
                        return TNFeInfNFeIdeTpEmis.Item4;
                    case EmissionTypeNfceEnum.ContingenciaSVCAN:
                        return TNFeInfNFeIdeTpEmis.Item5;
                    case EmissionTypeNfceEnum.ContingenciaOfflineNFCe:
                        return TNFeInfNFeIdeTpEmis.Item7;
                    default:
                        return TNFeInfNFeIdeTpEmis.Item1;
                }
            }
            else
            {
                switch (notaFiscal.TipoEmissaoNfe)
                {
                    case EmissionTypeEnum.Normal:
                        return TNFeInfNFeIdeTpEmis.Item1;
                    case EmissionTypeEnum.ContingenciaFSIA:
                        return TNFeInfNFeIdeTpEmis.Item2;
                    case EmissionTypeEnum.ContingenciaDPEC:
                        return TNFeInfNFeIdeTpEmis.Item3;
                    case EmissionTypeEnum.ContingenciaFSDA:
                        return TNFeInfNFeIdeTpEmis.Item4;
                    case EmissionTypeEnum.ContingenciaSVCAN:
                        return TNFeInfNFeIdeTpEmis.Item5;
                    case EmissionTypeEnum.ContingenciaSVCRS:
                        return TNFeInfNFeIdeTpEmis.Item6;
                    default:
                        return TNFeInfNFeIdeTpEmis.Item1;
                }
            }
        }
    }

    public class NotaFiscalCamposCabecalho
    {
        public DateTime DataEntrega { get; set; }
        public string IndPres { get; set; }
        public string FinalidadeNfe { get; set; }
        public string TipoDebito { get; set; }
        public string TipoCredito { get; set; }
        public decimal ValorDoServicoRetencaoTransporte { get; set; }
        public decimal BCRetencaoTransporte { get; set; }
        public int CfopRetencaoTransporte { get; set; }
        public int CodigoMunicipioRetencaoTransporte { get; set; }
        public decimal AliquotaRetencaoRetencaoTransporte { get; set; }
        public int TipoOperacaoGovernamental { get; set; }
        public string ChaveDFeAnteriorCompraGov { get; set; }
    }

    public class CamposDeUsuarioDaLinha
    {
        public string ItemCode { get; set; }
        public int LineNum { get; set; }
        public string CstIsPadraoSap { get; set; }
        public string CstCbsPadraoSap { get; set; }
        public string CstCbsIbsIsCampoDeUsuario { get; set; }
        public string CstCbsIbsIsRegularCampoDeUsuario { get; set; }
        public string ChaveAcessoReferencia { get; set; }
        public string nItemReferencia { get; set; }
    }

    public class LinhaDocumentoOrigem
    {
        public int LineNum { get; set; }
        public string TreeType { get; set; }
        public decimal Price {  get; set; }
    }

    /// <summary>
    /// Holds two predicates that decide whether e-mail for an authorized return NF-e should be
    /// suppressed. Both return false for null inputs or when the company setting is off, and return
    /// true only when the SEFAZ XML shows finality 4.
    /// </summary>
    public class PoliticaEnvioDeEmail
	{

        private static readonly TaxOne.Tipos.Log.ILog Log = TaxOne.Tipos.Log.LogFactory.GetLog("PoliticaEnvioDeEmail");

        /// <summary>
        /// Checks run in a fixed order and the first failure returns false: null inputs, then the
        /// company flag, then authorization, then e-mail status, and finally the XML. A true result
        /// is always logged through LogTrue.
        /// </summary>
        public bool DeveSuprirAutomatico(
            Process process,
            SettingCompany setting,
            NotaFiscal notaFiscal,
            EnvioDeEmailStatusEnum emailStatus)
        {
            // notaFiscal is only null-checked here and is not read afterwards.
            if (process == null || setting == null || notaFiscal == null)
                return false;

            // Regra 1: flag de supressão para DEVOLUÇÃO
            if (!setting.HabilitarNaoEnviaEmailDeDevolucao)
                return false;

            // Regra 2: deve estar autorizada
            if (process.StatusIdEnum != ProcessStatusEnum.Authorized)
                return false;

            // Regra 3: status de e-mail deve ser "aguardando envio de autorização"
            if (emailStatus ==  EnvioDeEmailStatusEnum.NaoEnviar)
                emailStatus = EnvioDeEmailStatusEnum.AguardandoEnvioDeAutorizacao;

            // After the remap, both NaoEnviar and AguardandoEnvioDeAutorizacao pass this check,
            // while any other status returns false. For example, NaoEnviar becomes
            // AguardandoEnvioDeAutorizacao and continues. The parameter is passed by value, so the
            // caller's variable is not changed.
            if (emailStatus != EnvioDeEmailStatusEnum.AguardandoEnvioDeAutorizacao)
                return false;

            // Regra 4: XML da SEFAZ deve existir e conter finNFe=4 (Número 4 = Devolução)
            try
            {
                // An empty or null byte array skips the check and ends in false, without raising
                // an exception.
                var zippedXml = process.XmlSefaz;

                if (zippedXml != null && zippedXml.Length > 0)
                {
                    string xmlContent = zippedXml.UnZipStr();

                    // This is a literal substring match, so only this exact spelling of the tag
                    // counts. Any other finality value, such as 1, does not match and leads to
                    // false.
                    if (!string.IsNullOrEmpty(xmlContent) &&
                        xmlContent.Contains("<finNFe>4</finNFe>"))
                    {
                        return LogTrue(process);
                    }
                }
            }
            catch
            {
                // Qualquer erro ao verificar o XML resulta em NÃO suprimir
            }

            // NÃO é NF-e de devolução → NÃO suprimir
            return false;
        }

        /// <summary>
        /// Works like DeveSuprirAutomatico but does not check the process status or the e-mail
        /// status. A retransmission is therefore suppressed whenever the flag is on and the XML
        /// shows finality 4, whatever state the process is in.
        /// </summary>
        public bool DeveSuprirRetransmissao(
            Process process,
            SettingCompany setting,
            NotaFiscal notaFiscal,
            EnvioDeEmailStatusEnum emailStatus)
        {
            if (process == null || setting == null || notaFiscal == null)
                return false;

            // Regra 1: flag de supressão para DEVOLUÇÃO
            if (!setting.HabilitarNaoEnviaEmailDeDevolucao)
                return false;

            // Regra 4: XML da SEFAZ deve existir e conter finNFe=4 (Número 4 = Devolução)
            try
            {
                var zippedXml = process.XmlSefaz;

                if (zippedXml != null && zippedXml.Length > 0)
                {
                    string xmlContent = zippedXml.UnZipStr();

                    if (!string.IsNullOrEmpty(xmlContent) &&
                        xmlContent.Contains("<finNFe>4</finNFe>"))
                    {
                        return LogTrue(process);
                    }
                }
            }
            catch
            {
                // Qualquer erro ao verificar o XML resulta em NÃO suprimir
            }

            // NÃO é NF-e de devolução → NÃO suprimir
            return false;
        }

        /// <summary>
        /// Logs the batch and access key of the suppressed send and returns true, so each caller
        /// can return its result directly.
        /// </summary>
        private bool LogTrue(Process process)
        {
            Log.Info($"Envio suprimido (NF-e devolução finNFe=4) BatchId={process.BatchId} Chave={process.KeyNfe}");
            return true;
        }


    }



    public class NotaFiscalFinalidade
    {
        public string ChaveAcesso { get; set; }
        public string Finalidade { get; set; }
        public string Tipo { get; set; }
    }

    /// <summary>
    /// A domain table keyed by ProvedorExternoEnum, whose initial rows are supplied by the
    /// OnBeforeLoadValues handler.
    /// </summary>
    public class ProvedorExterno : Nampula.DI.TableAdapterDomain<ProvedorExternoEnum>
	{
        public struct Definition
        {
            public static readonly string TableName = "ProvedorExterno";
        }

        public ProvedorExterno()
            : base(Definition.TableName)
        {
            // The handler is attached in the parameterless constructor. As a result, every
            // instance, including those built by the copy constructor, supplies the initial
            // values.
            OnBeforeLoadValues += ApiDeUtilizacaoSefaz_OnBeforeLoadValues;
        }

        private void ApiDeUtilizacaoSefaz_OnBeforeLoadValues(object Sender, Nampula.DI.TableAdapterEventArgs e)
        {
            // InicialValues is replaced with a new two-row list each time the event fires. Each
            // row is a new ProvedorExterno, which runs this constructor and attaches its own
            // handler.
            InicialValues = new List<Nampula.DI.TableAdapter>
            {
                new ProvedorExterno { ID = ProvedorExternoEnum.Nenhum, Description = "Nenhum" },
                new ProvedorExterno { ID = ProvedorExternoEnum.Qive, Description = "Qive" },
            };
        }
        /// <summary>
        /// Chaining to this() first sets the table name and event handler. CopyBy then copies the
        /// values from the given instance.
        /// </summary>
        public ProvedorExterno(ProvedorExterno provedorExterno) : this()
        {
            this.CopyBy<ProvedorExterno>(provedorExterno);
        }
    }

    public class ChaveNfe
    {
        public long NumeroNfe { get; set; }
        public int SerieNfe { get; set; }
        public DateTime DataEmissao { get; set; }
    }

    /// <summary>
    /// A table adapter for SEFAZ status codes. Each row links a cStat to a description and to a
    /// short effect code such as AUTR or CANC, which other code can use to classify a SEFAZ
    /// response.
    /// </summary>
    public class CodigoSituacaoDaNfeNaSefaz : Nampula.DI.TableAdapter
    {
        public struct Definition
        {
            public static readonly string TableName = "CodigoSituacaoDaNfeNaSefaz";
        }
        public struct FieldsName
        {
            public static readonly string Id = "Id";
            public static readonly string cStat = "cStat";
            public static readonly string Descricao = "Descricao";
            public static readonly string CodigoStatusEfeito = "CodigoStatusEfeito";
        }

        public struct FieldsDescription
        {
            public static readonly string Id = "Id";
            public static readonly string cStat = "cStat";
            public static readonly string Descricao = "Descricão";
            public static readonly string CodigoStatusEfeito = "Código Status Efeito";
        }

        private readonly Nampula.DI.TableAdapterField m_Id =
            new Nampula.DI.TableAdapterField(FieldsName.Id, FieldsDescription.Id, System.Data.DbType.Int32, 11, 0, true, true);

        private readonly Nampula.DI.TableAdapterField m_cStat =
            new Nampula.DI.TableAdapterField(FieldsName.cStat, FieldsDescription.cStat, System.Data.DbType.Int32);

        private readonly Nampula.DI.TableAdapterField m_Descricao =
            new Nampula.DI.TableAdapterField(FieldsName.Descricao, FieldsDescription.Descricao, 400);
        private readonly Nampula.DI.TableAdapterField m_CodigoStatusEfeito =
            new Nampula.DI.TableAdapterField(FieldsName.CodigoStatusEfeito, FieldsDescription.CodigoStatusEfeito, 50);


        public CodigoSituacaoDaNfeNaSefaz() : base(Definition.TableName, false)
        {
            // The handler runs after the table is created, so the resource rows are inserted only
            // at that point.
            this.OnAfterCreate += CodigoSituacao_OnAfterCreate;
        }

        /// <summary>
        /// The first resource line is skipped as a header. Each later line must split on '|' into
        /// at least three fields (cStat, description, effect code), otherwise indexing fields[1] or
        /// fields[2] throws. For example, a line "150|Some text|AUTR" adds a row with cStat 150 and
        /// effect code AUTR.
        /// </summary>
        private void CodigoSituacao_OnAfterCreate(object sender, Nampula.DI.TableAdapterEventArgs e)
        {
            var datarows = CustomReadAllLines();
            for (int i = 0; i < datarows.Length; i++)
            {
                if (i == 0)
                {
                    continue;
                }
                var fields = datarows[i].Split('|');
                var codigoMensagemSefaz = DBInvOne.CreateObject<CodigoSituacaoDaNfeNaSefaz>();
                codigoMensagemSefaz.cStat = fields[0].To<int>();
                codigoMensagemSefaz.Descricao = fields[1];
                codigoMensagemSefaz.CodigoStatusEfeito = fields[2];
                codigoMensagemSefaz.Add();
            }
        }

        /// <summary>
        /// The resource string is encoded to UTF-8 bytes and read back through a StreamReader, so
        /// lines split on \r\n, \n or \r. A trailing line break does not add an empty final entry.
        /// </summary>
        private string[] CustomReadAllLines()
        {
            var datarows = new List<string>();
            using (var reader = new System.IO.StreamReader(new System.IO.MemoryStream(System.Text.Encoding.UTF8.GetBytes(Properties.Resources._Codigo_de_situacao_da_sefaz_da_nfe))))
            {

                while (!reader.EndOfStream)
                {
                    var line = reader.ReadLine();
                    datarows.Add(line);
                }
            }
            return datarows.ToArray();
        }

        /// <summary>
        /// Adds or corrects the status codes 150, 151 and 155 in that order. Running it again
        /// causes no duplicates, because each step first looks up its code.
        /// </summary>
        public void AtualizarCodigosDeSituacaoSefaz()
        {
            this.AtualizarAutorizacao();
            this.AtualizarCancelamento();
            this.AddCancelamento155();
            return;
        }

        private void AtualizarAutorizacao()
        {
            var whereAutorizacao = this.ObterCodigoMensagemSefaz(150);
            // ObterCodigoMensagemSefaz returns a placeholder with cStat 0 when no row matches, so
            // 0 here means "not stored yet", and the row is inserted.
            if (whereAutorizacao.cStat == 0)
            {
                var appSetting = DBInvOne.CreateObject<CodigoSituacaoDaNfeNaSefaz>();
                appSetting.cStat = 150;
                appSetting.Descricao = "Autorizado o uso da NF-e, autorização fora de prazo";
                appSetting.CodigoStatusEfeito = "AUTR";
                appSetting.Add();
                return;
            }

            // For an existing row, only the effect code is rewritten and the stored description is
            // kept.
            whereAutorizacao.CodigoStatusEfeito = "AUTR";
            whereAutorizacao.Update();
        }

        private void AtualizarCancelamento()
        {
            // Same pattern as for 150: insert with CANC if missing, otherwise force the effect
            // code to CANC.
            var whereCancelamento = this.ObterCodigoMensagemSefaz(151);
            if (whereCancelamento.cStat == 0)
            {
                var appSetting = DBInvOne.CreateObject<CodigoSituacaoDaNfeNaSefaz>();
                appSetting.cStat = 151;
                appSetting.Descricao = "Cancelamento de NF-e homologado fora de prazo";
                appSetting.CodigoStatusEfeito = "CANC";
                appSetting.Add();
                return;
            }

            whereCancelamento.CodigoStatusEfeito = "CANC";
            whereCancelamento.Update();
        }

        private void AddCancelamento155()
        {
            var whereCancelamento = this.ObterCodigoMensagemSefaz(155);
            // An existing 155 row is left untouched, including its effect code. This differs from
            // 150 and 151, which are always corrected.
            if (whereCancelamento.cStat > 0)
            {
                return;
            }
            var appSetting = DBInvOne.CreateObject<CodigoSituacaoDaNfeNaSefaz>();
            appSetting.cStat = 155;
            appSetting.Descricao = "Cancelamento de NF-e homologado fora de prazo";
            appSetting.CodigoStatusEfeito = "CANC";
            appSetting.Add();
            return;
        }

        /// <summary>
        /// Looks up rows by matching cStat exactly and takes the first result, so a duplicated code
        /// returns whichever row the query yields first. It never returns null: when nothing
        /// matches, it returns a new, unsaved instance with cStat 0 and an empty effect code.
        /// </summary>
        public CodigoSituacaoDaNfeNaSefaz ObterCodigoMensagemSefaz(int cSat)
        {
            var appSetting = DBInvOne.CreateObject<CodigoSituacaoDaNfeNaSefaz>();
            var query = new Nampula.DI.TableQuery(appSetting, false);
            query.Where.Add(new Nampula.DI.QueryParam(appSetting.Collumns[FieldsName.cStat], cSat));
            var codigo = appSetting.FillCollection<CodigoSituacaoDaNfeNaSefaz>(query, null).FirstOrDefault();
            if (codigo == null)
            {
                codigo = new CodigoSituacaoDaNfeNaSefaz();
                codigo.cStat = 0;
                codigo.CodigoStatusEfeito = "";
            }
            return codigo;
        }
        /// <summary>
        /// These properties read from and write to the TableAdapterField instances declared above.
        /// The getters convert the stored value through GetInt32 or GetString.
        /// </summary>
        public int Id
        {
            get { return this.m_Id.GetInt32(); }
            set { this.m_Id.Value = value; }
        }

        public int cStat
        {
            get { return this.m_cStat.GetInt32(); }
            set { this.m_cStat.Value = value; }
        }

        public string Descricao
        {
            get { return this.m_Descricao.GetString(); }
            set { this.m_Descricao.Value = value; }
        }
        public string CodigoStatusEfeito
        {
            get { return this.m_CodigoStatusEfeito.GetString(); }
            set { this.m_CodigoStatusEfeito.Value = value; }
        }

    }

    public class DadosDeExportacao
    {
        public string EmbarqueUf { get; set; }
        public string EmbarqueLocal { get; set; }
        public string DespachoLocal { get; set; }
    }
}
