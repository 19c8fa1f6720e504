using TaxOne.Tipos.Log;

namespace InvoiceOne.DI.Importers.CloudDfe
{
    /// <summary>
    /// Resultado tipado da avaliação de elegibilidade de um documento DF-e
    /// para upload no TaxplusDocsEletronicos (Cloud).
    ///
    /// <para>
    /// Para documentos cuja decisão fiscal foi extraída do XML,
    /// <see cref="FonteFiscal"/> indica <see cref="FonteDecisaoFiscal.XmlEvidencia"/>.
    /// </para>
    /// </summary>
    public readonly struct ResultadoElegibilidade
    {
        // ── Campos de resultado ──────────────────────────────────────────────

        /// <summary>Indica o motivo de rejeição fiscal/estrutural. <see cref="MotivoRejeicaoEnum.Elegivel"/> quando aprovado.</summary>
        public MotivoRejeicaoEnum Motivo { get; }

        /// <summary>Descrição legível do motivo.</summary>
        public string Descricao { get; }

        /// <summary>
        /// Fonte técnica da decisão fiscal aplicada.
        /// <see langword="null"/> quando não informada.
        /// </summary>
        public FonteDecisaoFiscal? FonteFiscal { get; }

        /// <summary>
        /// cStat que foi avaliado na política quando <see cref="MotivoRejeicaoEnum.CStatDesconhecido"/>.
        /// Campo vazio quando não informado.
        /// </summary>
        public string CStatAvaliado { get; }

        // ── Construtores ─────────────────────────────────────────────────────

        /// <summary>
        /// Construtor genérico do resultado de elegibilidade.
        /// </summary>
        public ResultadoElegibilidade(MotivoRejeicaoEnum motivo, string descricao,
            FonteDecisaoFiscal? fonteFiscal = null, string cStatAvaliado = null)
        {
            Motivo = motivo;
            Descricao = descricao ?? string.Empty;
            FonteFiscal = fonteFiscal;
            CStatAvaliado = cStatAvaliado ?? string.Empty;
        }

        // ── Propriedades de apoio ────────────────────────────────────────────

        /// <summary>Indica se o documento é elegível para upload ao Cloud.</summary>
        public bool Elegivel => Motivo == MotivoRejeicaoEnum.Elegivel;

        /// <summary>
        /// Indica que o documento foi aprovado via resposta SEFAZ explícita
        /// (<see cref="FonteDecisaoFiscal.Sefaz"/>).
        /// </summary>
        public bool ElegivelViaSefaz =>
            Elegivel && FonteFiscal == FonteDecisaoFiscal.Sefaz;

        /// <summary>
        /// Indica que o documento foi aprovado via decisão fiscal extraída do XML
        /// (<see cref="FonteDecisaoFiscal.XmlEvidencia"/>).
        /// </summary>
        public bool ElegivelViaXmlEvidencia =>
            Elegivel && FonteFiscal == FonteDecisaoFiscal.XmlEvidencia;

        /// <summary>Instância de aprovação sem fonte fiscal informada.</summary>
        public static readonly ResultadoElegibilidade Aprovado =
            new ResultadoElegibilidade(MotivoRejeicaoEnum.Elegivel, string.Empty);

        // ── Factories tipadas ─────────────────────────────────────────────────

        /// <summary>Cria resultado de aprovação informando a fonte técnica da decisão fiscal.</summary>
        public static ResultadoElegibilidade AprovarVia(FonteDecisaoFiscal fonte) =>
            new ResultadoElegibilidade(MotivoRejeicaoEnum.Elegivel, string.Empty, fonte);

        /// <summary>Cria resultado de rejeição com motivo tipado e descrição humana.</summary>
        public static ResultadoElegibilidade Rejeitar(MotivoRejeicaoEnum motivo, string descricao) =>
            new ResultadoElegibilidade(motivo, descricao);

        /// <summary>
        /// Cria resultado de rejeição com o cStat avaliado na política —
        /// utilizado em <see cref="MotivoRejeicaoEnum.CStatDesconhecido"/>.
        /// </summary>
        public static ResultadoElegibilidade RejeitarComCStat(
            MotivoRejeicaoEnum motivo, string descricao, string cStat) =>
            new ResultadoElegibilidade(motivo, descricao, cStatAvaliado: cStat);
    }
}
