/*
 * Holds the data of one fiscal document and answers the rules that depend on it. The constructor
 * creates most collections and option objects, so the query methods can read them without null
 * checks. ObterDataDeEmissao picks the NFC-e or NF-e date. The effective-date check compares that
 * date with a date chosen by environment. The debit and credit tests build on EhNotaDeDebito and
 * EhNotaDeCredito. The reference lookups decide which keys, or which series and number pairs, are
 * left out of the XML by searching ReferenciasNaoReferenciadasNoXml.
 */
using InvoiceOne.DI.Settings;
using System;
using System.Collections.Generic;
using System.Linq;
using TaxOne.Tipos;

namespace InvoiceOne.DI.Models
{
    public class NotaFiscal
    {
        /// <summary>
        /// Every collection and option object below starts non-null, so the reference lookups can
        /// call Any without guards and ObterDataDeEmissao normally finds Opcoes. Members not
        /// created here stay null until assigned, such as ObsContribuinte, InfoAdicionaisObsFisco,
        /// ProcRefContribuinte, ListaEmailsVendedoresForms, Volumes and RetTransp.
        /// </summary>
        public NotaFiscal()
        {
            if (Linhas == null) Linhas = new List<NotaFiscalLinha>();
            if (Parcelas == null) Parcelas = new List<NotaFiscalParcela>();
            if (Opcoes == null) Opcoes = new NotaFiscalOpcoes();
            if (ListaEmailsVendedores == null) ListaEmailsVendedores = new List<string>();
            if (NotaReferenciaLista == null) NotaReferenciaLista = new List<NotaFiscalReferencia>();
            if (NotaReferenciaAntecipacaoLista == null) NotaReferenciaAntecipacaoLista = new List<NotaFiscalReferencia>();
            if (ReferenciasNaoReferenciadasNoXml == null) ReferenciasNaoReferenciadasNoXml = new List<NotaFiscalReferencia>();
            if (Pagamentos == null) Pagamentos = new NotaFiscalPagamento();
            if (AutXml == null) AutXml = new List<NotaFiscalAutorizacaoXml>();
            if (Adiantamentos == null) Adiantamentos = new List<NotaFiscalAdiantamento>();
            if (TextoPreDefinidoLista == null) TextoPreDefinidoLista = new List<string>();
            if (this.NotaFiscalAgropecuario == null) this.NotaFiscalAgropecuario = new NotaFiscalAgropecuario();
            if (ChavesDFeAnteriorCompraGov == null) ChavesDFeAnteriorCompraGov = new List<string>();
            if (VolumesEmbalagens == null) VolumesEmbalagens = new List<NotaFiscalVolume>();
        }

        public TipoDocumentoFiscalEnum TipoNf { get; set; }
        public decimal ValorVCid { get; set; }

        /// <summary>
        /// Public field, not a property; ExcecoesDoPagamentoAntecipadoVigentes reads it to choose
        /// between the production and homologation effective dates.
        /// </summary>
        public Enviroment Enviroment;
        public int CompanyId { get; set; }
        public string CompanyDb { get; set; }
        public int DocEntry { get; set; }
        public string DeliveryAddres { get; set; }
        public string EndEntregaPadrao { get; set; }
        public DateTime DataEmissaoNfe { get; set; }
        public DateTime DataEmissaoNfce { get; set; }
        public DateTime DataVencimento { get; set; }
        public Partner Emitente { get; set; }
        public Partner Destinatario { get; set; }
        public Partner Retirada { get; set; }
        public List<NotaFiscalAutorizacaoXml> AutXml { get; set; }
        public Partner LocalEntrega { get; set; }
        public Partner Transportadora { get; set; }
        public long NumeroNf { get; set; }
        public string ChaveNfe { get; set; }
        public string Serie { get; set; }
        public long BatchId;
        public List<string> ListaEmailsVendedores { get; set; }
        public List<string> ListaEmailsVendedoresForms { get; set; }

        /// <summary>
        /// Data de entrada ou saída da mercadoria / produto
        /// </summary>
        public DateTime DataEntradaSaida { get; set; }
        /// <summary>
        /// Hora da entrada ou saída da mercadoria / produto
        /// </summary>
        public Int16 HoraEntradaSaida { get; set; }
        /// <summary>
        /// Data manual de saída
        /// </summary>
        public DateTime DataManualSaida { get; set; }
        /// <summary>
        /// Hora manual de saída
        /// </summary>
        public Int16 HoraManualSaida { get; set; }

        public DateTime DataCompetenciaApuracaoRetroativa { get; set; }
        public string OutrasInformacoes { get; set; }
        public string NatOp { get; set; }
        public NaturezasOperacao NaturezaOperacao;
        public bool IncentivadorCultural;
        public string CodigoTributacaoMunicipio;
        public string CodigoCnae;
        public DateTime DataPagamento;
        public string CodigoObra;
        public string AnotacaoResponsabilidade;
        public string IndPres { get; set; }
        public DateTime DataEntrega { get; set; }
        public string IndIntermediador { get; set; }
        public string CnpjIntermediador { get; set; }
        public string IndCadIntermediador { get; set; }
        public bool OptanteSimples { get; set; }
        public string CodigoIbge { get; set; }
        public string TableName { get; set; }
        public decimal DocTotal { get; set; }
        public string MotivoCancelamento { get; set; }
        /// <summary>
        /// Tipo Frete utilizado como tag 'Modalidade do Frete'.
        /// Valores disponíveis:
        /// 0-contratação do frete por conta do remetente (CIF);
        /// 1-contratação do frete por conta do destinatário (FOB);
        /// 2-contratação do frete por conta de terceiros;
        /// 9-sem ocorrência de transporte.
        /// </summary>
        public TipoFreteEnum TipoFrete { get; set; }

        public string VeiculoPlaca { get; set; }
        public string VeiculoUf { get; set; }
        public string CodigoAntt { get; set; }
        public decimal ValorTotalNf { get; set; }
        public decimal ValorDescontoRodape { get; set; }
        public decimal ValorRetidoPis { get; set; }
        public decimal ValorRetidoCofins { get; set; }
        public decimal ValorRetidoCsll { get; set; }
        public decimal ValorRetidoBaseIrrf { get; set; }
        public decimal ValorRetidoImpostoIrrf { get; set; }
        public decimal ValorRetidoBaseInss { get; set; }
        public decimal ValorRetidoImpostoInss { get; set; }
        public decimal ValorRetidoImpostoIss { get; set; }
        public decimal ValorOutrasRetencoes { get; set; }
        public NotaFiscalVolume Volumes { get; set; }
        public List<NotaFiscalVolume> VolumesEmbalagens { get; set; }
        public NotaFiscalRetencaoTransp RetTransp { get; set; }
        public string InfoAdcionaisFisco { get; set; }
        public List<Tuple<string, string>> InfoAdicionaisObsFisco { get; set; }
        public string InformacoesComplementares { get; set; }
        public List<Tuple<string, string>> ObsContribuinte { get; set; }
        public List<NotaFiscalProcessoReferenciado> ProcRefContribuinte { get; set; }

        public string ExportaEmbarqueUf { get; set; }
        public string ExportaEmbarqueLocal { get; set; }
        public string ExportaDespachoLocal { get; set; }
        public string TXNoSU { get; set; }

        public List<NotaFiscalLinha> Linhas { get; set; }
        public List<NotaFiscalParcela> Parcelas { get; set; }

        public List<NotaFiscalReferencia> NotaReferenciaLista { get; set; }
        public List<NotaFiscalReferencia> NotaReferenciaAntecipacaoLista { get; set; }
        public List<NotaFiscalReferencia> ReferenciasNaoReferenciadasNoXml { get; set; }
        public string Xml { get; set; }
        public bool Cancelada { get; set; }
        public NotaFiscalOpcoes Opcoes { get; set; }
        public EmissionTypeEnum TipoEmissaoNfe { get; set; }
        public EmissionTypeNfceEnum TipoEmissaoNfce { get; set; }
        public DateTime DataHoraContingencia { get; set; }
        public string JustificativaContingencia { get; set; }
        public bool IndSinc { get; set; }
        public bool NaoDestacarDescontoDeRodape { get; set; }
        public int IndicadorDeExigibilidadeIssNfe { get; set; }
        public int IndicadorDeIncentivoFiscalNfe { get; set; }
        public string DhEmissaoEpec { get; set; }
        public string FinalidadeNfe { get; set; }
        public string TipoDebito { get; set; }
        public string TipoCredito { get; set; }
        public bool EhDebitoOuCredito { get; set; }
        public decimal ValorDoServicoRetencaoTransporte { get; set; }
        public decimal BCRetencaoTransporte { get; set; }
        public int CfopRetencaoTransporte { get; set; }
        public int CodigoMunicipioRetencaoTransporte { get; set; }
        public decimal AliquotaRetencaoRetencaoTransporte { get; set; }

        /// <summary>
        /// A blank key returns true, so an empty key is never treated as excluded. Otherwise the
        /// trimmed key is compared case-insensitively with both the NF-e and the CT-e key of each
        /// excluded reference, and those keys are trimmed too; a null key on an entry simply fails
        /// to match. Example: " abc " matches an entry whose ChaveAcessoCte is "ABC", so the method
        /// returns false.
        /// </summary>
        public bool DeveReferenciarChaveNoXml(string chaveAcesso)
        {
            if (string.IsNullOrWhiteSpace(chaveAcesso))
                return true;

            string chave = chaveAcesso.Trim();

            return !ReferenciasNaoReferenciadasNoXml.Any(c =>
                string.Equals(c.ChaveAcessoNfe?.Trim(), chave, StringComparison.OrdinalIgnoreCase) ||
                string.Equals(c.ChaveAcessoCte?.Trim(), chave, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Both values are converted to int through To&lt;int&gt;. A number that converts to zero
        /// or less returns true at once, before the series is converted. Example: serie "1" and
        /// numero "123" return false when an excluded entry has NumeroDocumento 123 and
        /// SerieDocumento 1, and true when only the series differs.
        /// </summary>
        public bool DeveReferenciarDocumentoNoXml(string serie, string numero)
        {
            int numeroDocumento = numero.To<int>();

            if (numeroDocumento <= 0)
                return true;

            int serieDocumento = serie.To<int>();

            return !ReferenciasNaoReferenciadasNoXml.Any(c =>
                c.NumeroDocumento == numeroDocumento &&
                c.SerieDocumento == serieDocumento);
        }

        /// <summary>
        /// Needs both the EhDebitoOuCredito flag and a trimmed FinalidadeNfe equal to the credit
        /// purpose constant; a null FinalidadeNfe gives false.
        /// </summary>
        public bool EhNotaDeCredito()
        {
            return EhDebitoOuCredito && FinalidadeNfe?.Trim() == Consts.FINALIDADE_NOTA_CREDITO;
        }

        /// <summary>
        /// Same test as EhNotaDeCredito, against the debit purpose constant.
        /// </summary>
        public bool EhNotaDeDebito()
        {
            return EhDebitoOuCredito && FinalidadeNfe?.Trim() == Consts.FINALIDADE_NOTA_DEBITO;
        }

        /// <summary>
        /// Credit is tested before debit, and each looks up its own trimmed type code in its own
        /// allowed list; a document that is neither returns false.
        /// </summary>
        public bool PermiteImpostosTradicionaisNaNotaDebitoCredito()
        {
            if (EhNotaDeCredito())
                return Consts.TiposNotaCreditoComImpostosTradicionais.Contains(TipoCredito?.Trim());

            if (EhNotaDeDebito())
                return Consts.TiposNotaDebitoComImpostosTradicionais.Contains(TipoDebito?.Trim());

            return false;
        }

        /// <summary>
        /// IPI is allowed only for an advance-payment debit note emitted on or after the effective
        /// date for the current environment.
        /// </summary>
        public bool PermiteIpiNaNotaDebitoCredito()
        {
            return ExcecoesDoPagamentoAntecipadoVigentes() && EhNotaDeDebitoDePagamentoAntecipado();
        }

        /// <summary>
        /// Adds a third condition to the IPI rule: the emission year must equal the configured
        /// year. A different year makes the answer false even when the other two conditions hold.
        /// </summary>
        public bool PermitePisCofinsNaNotaDebitoCredito()
        {
            return ExcecoesDoPagamentoAntecipadoVigentes()
                && EhNotaDeDebitoDePagamentoAntecipado()
                && ObterDataDeEmissao().Year == Consts.ANO_PIS_COFINS_PAGAMENTO_ANTECIPADO;
        }

        /// <summary>
        /// NFC-e documents use DataEmissaoNfce. A null Opcoes, or any other document, falls back to
        /// DataEmissaoNfe. Both date-based checks in this class read the date through here.
        /// </summary>
        public DateTime ObterDataDeEmissao()
        {
            return Opcoes != null && Opcoes.IsNfce
                ? DataEmissaoNfce
                : DataEmissaoNfe;
        }

        /// <summary>
        /// Production uses the production effective date, and every other environment value uses
        /// the homologation date. The time of day of the emission is dropped before the comparison.
        /// </summary>
        private bool ExcecoesDoPagamentoAntecipadoVigentes()
        {
            var dataVigencia = this.Enviroment == Enviroment.Prodution
                ? Consts.VIGENCIA_PRODUCAO_PAGAMENTO_ANTECIPADO
                : Consts.VIGENCIA_HOMOLOGACAO_PAGAMENTO_ANTECIPADO;

            return ObterDataDeEmissao().Date >= dataVigencia;
        }

        /// <summary>
        /// Requires EhNotaDeDebito and a trimmed TipoDebito equal to the advance-payment debit
        /// type.
        /// </summary>
        private bool EhNotaDeDebitoDePagamentoAntecipado()
        {
            return EhNotaDeDebito() && TipoDebito?.Trim() == Consts.TIPO_DEBITO_PAGAMENTO_ANTECIPADO;
        }

        /// <summary>
        /// Depends only on the technical-note option flag; a null Opcoes gives false.
        /// </summary>
        public bool InformaValorLiquido()
            => Opcoes != null && Opcoes.ConsiderarNotaTecnica2026008;

        /// <summary>
        /// Returns false when options are missing, the technical-note flag is off, or the document
        /// is NFC-e. Otherwise it is true for an advance-payment debit note or for a government
        /// receipt with later supply.
        /// </summary>
        public bool InformaIcmsPrevistoNoPagamentoAntecipado()
        {
            if (Opcoes == null || !Opcoes.ConsiderarNotaTecnica2026008 || Opcoes.IsNfce)
                return false;

            return EhNotaDeDebitoDePagamentoAntecipado() || EhRecebimentoDoPagamentoComFornecimentoPosterior();
        }

        /// <summary>
        /// Requires both a government entity type other than Nenhum and the
        /// receipt-with-later-supply operation type.
        /// </summary>
        private bool EhRecebimentoDoPagamentoComFornecimentoPosterior()
            => TipoEnteGovernamental != TipoEnteGovernamentalEnum.Nenhum
               && TipoOperacaoGovernamental == TipoOperacaoGovernamentalEnum.RecebimentoDoPagamentoComFornecimentoPosterior;

        /// <summary>
        /// Changes the document in place. Both parties are normalised through their own method, and
        /// OutrasInformacoes and CodigoCnae are reassigned with the cleaned text. Destinatario and
        /// Emitente must be set before the call.
        /// </summary>
        internal void NoSimbolsAndSpaces()
        {
            Destinatario.NoSimbolsAndNoSpaces();
            Emitente.NoSimbolsAndNoSpaces();
            OutrasInformacoes = OutrasInformacoes.NoSimbols().NoAccents();
            CodigoCnae = CodigoCnae.NoSimbols().NoAccents();
        }

        /// <summary>
        /// Either condition alone is enough; for example, state "EX" returns true whatever the IBGE
        /// code. Destinatario and its Endereco must be set.
        /// </summary>
        public bool IsExportation()
            => Destinatario.Endereco.IbgeCode == "9999999" ||
               Destinatario.Endereco.State == "EX";

        /// <summary>
        /// Judges only the first line's CFOP: "5102" gives true and "6102" gives false. Linhas
        /// needs at least one line with Cfop set, since FirstOrDefault returns null on an empty
        /// list.
        /// </summary>
        public bool IsCfopInterno()
        => Linhas.FirstOrDefault().Cfop.Code.StartsWith("5");

        /// <summary>
        /// Uses exact string comparison: only "1" returns true, while " 1", null or any other code
        /// returns false.
        /// </summary>
        public bool IsIndPresPresencial()
        {
            if (IndPres == "1")
                return true;
            else
                return false;
        }

        public int IndPag { get; set; }
        public bool DeveInformarIndPag { get; set; }
        public string ModeloFiscal { get; set; }
        public Compra Compra { get; set; }
        public NotaFiscalPagamento Pagamentos { get; set; }
        public int DestinoOperacao { get; set; }
        public bool AlterarDestinoOperacaoNfeSap { get; set; }
        public bool FusoHorarioPersonalizado { get; set; }
        public string FusoHorarioId { get; set; }
        public bool FusoHorarioDeVerao { get; set; }
        public bool DataHoraUsuarilLogado { get; set; }
        public string TextoPreDefinidoDoImposto { get; set; }
        public List<string> TextoPreDefinidoLista { get; set; }
        public List<NotaFiscalAdiantamento> Adiantamentos { get; set; }
        public decimal TotalDeImpostosRetidos { get; set; }
        public decimal TotalSoImposto { get; set; }
        public string EmailCopiaParaEmitente { get; set; }
        public int FinalidadePorCfop { get; set; }
        public bool DeveInformarFinCfop { get; set; }
        public NotaFiscalAgropecuario NotaFiscalAgropecuario { get; set; }
        public ProvedorSefazEnum ProvedorSefazIdEnum { get; set; }
        public TipoEnteGovernamentalEnum TipoEnteGovernamental { get; set; }
        public TipoOperacaoGovernamentalEnum TipoOperacaoGovernamental { get; set; }
        public List<string> ChavesDFeAnteriorCompraGov { get; set; }
    }

    /// <summary>
    /// TemAdiantamento is true only for a strictly positive total, so zero and negative amounts
    /// count as no advance.
    /// </summary>
    public class NotaFiscalAdiantamento
    {
        public decimal TotalAdiantamento { get; set; }
        public NotaFiscalPagamento Pagamentos { get; set; }
        public bool TemAdiantamento => TotalAdiantamento > decimal.Zero;

    }
}
