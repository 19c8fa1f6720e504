using InvoiceOne.DI.Importers.Xmls;
using System;

namespace InvoiceOne.DI.Importers.CloudDfe
{
    /// <summary>
    /// Traduz o estado fiscal do documento para a leitura exigida pelo CloudDfe.
    ///
    /// Método principal: <see cref="Resolver"/> retorna um <see cref="EstadoFiscalResolvido"/>
    /// que carrega o estado e a fonte da decisão (SEFAZ vs XML). Quando o documento não tem
    /// cStat do SEFAZ, o estado é extraído do XML armazenado como evidência interna.
    /// </summary>
    public static class EstadoFiscalParaCloudMapper
    {
        private static readonly IXmlFiscalStatusResolver _xmlResolver = new XmlFiscalStatusResolver();

        /// <summary>
        /// Resolve o estado fiscal do documento preservando a fonte da decisão.
        /// O cStat do SEFAZ tem precedência sobre o XML.
        /// </summary>
        public static EstadoFiscalResolvido Resolver(DocReceived doc)
        {
            if (doc == null)
                return EstadoFiscalResolvido.SemFonte(EstadoFiscalParaCloud.Indeterminado, "Documento nulo.");

            var cStat = (doc.SefazId ?? string.Empty).Trim();

            // Sem cStat do WS → fallback pro XML.
            if (cStat.Length == 0)
                return _xmlResolver.ResolverPorXml(doc);

            var estado = MapearPorSefazId(cStat, doc.XmlTypeEnum);

            if (estado == EstadoFiscalParaCloud.Indeterminado)
                return EstadoFiscalResolvido.SemFonte(
                    EstadoFiscalParaCloud.CStatDesconhecido,
                    $"cStat '{cStat}' não mapeado para o modelo {doc.XmlTypeEnum}.");

            return EstadoFiscalResolvido.DeSefaz(estado, $"cStat={cStat}");
        }

        /// <summary>
        /// Roteia o cStat para o mapper correto pelo XmlType do documento.
        /// Cada fonte tem escala própria:
        ///  - NF-e: 100 autorizado, 101 cancelado, eventos 135/155, resumido 138;
        ///  - CT-e: 100 autorizado, 101 cancelado, eventos 135/155;
        ///  - NFS-e: 100/101/102/103/107 autorizado, evento 135.
        /// </summary>
        private static EstadoFiscalParaCloud MapearPorSefazId(string sefazId, XmlTypeEnum xmlType)
        {
            if (string.IsNullOrWhiteSpace(sefazId))
                return EstadoFiscalParaCloud.Indeterminado;

            var cStat = sefazId.Trim();

            if (xmlType == XmlTypeEnum.NfSe)
                return MapearCStatNfse(cStat);

            if (EhFamiliaCte(xmlType))
                return MapearCStatCte(cStat);

            return MapearCStatNfe(cStat);
        }

        internal static bool EhFamiliaCte(XmlTypeEnum xmlType) =>
            xmlType.IsCte() || xmlType == XmlTypeEnum.EventCte || xmlType == XmlTypeEnum.EventCte400;

        internal static EstadoFiscalParaCloud MapearCStatNfe(string cStat)
        {
            switch (cStat)
            {
                case "100": return EstadoFiscalParaCloud.Autorizado;     // autorizada
                case "101": return EstadoFiscalParaCloud.Cancelado;       // cancelamento homologado
                case "135": return EstadoFiscalParaCloud.Evento;          // evento registrado
                case "155": return EstadoFiscalParaCloud.Evento;          // cancelamento fora do prazo, mas evento registrado
                case "138": return EstadoFiscalParaCloud.Resumido;        // documento resumido
                default:    return EstadoFiscalParaCloud.Indeterminado;
            }
        }

        internal static EstadoFiscalParaCloud MapearCStatCte(string cStat)
        {
            switch (cStat)
            {
                case "100": return EstadoFiscalParaCloud.Autorizado;     // uso autorizado
                case "101": return EstadoFiscalParaCloud.Cancelado;       // cancelamento homologado
                case "135": return EstadoFiscalParaCloud.Evento;
                case "155": return EstadoFiscalParaCloud.Evento;
                default:    return EstadoFiscalParaCloud.Indeterminado;
            }
        }

        internal static EstadoFiscalParaCloud MapearCStatNfse(string cStat)
        {
            switch (cStat)
            {
                case "100":
                case "101":
                case "102":
                case "103":
                case "107":
                    return EstadoFiscalParaCloud.Autorizado;
                case "135": return EstadoFiscalParaCloud.Evento;
                default:    return EstadoFiscalParaCloud.Indeterminado;
            }
        }
    }

    /// <summary>
    /// Estado fiscal resolvido + fonte da decisão + motivo legível.
    /// Imutável. Use <see cref="ViaSefaz"/> para saber se a decisão veio do SEFAZ.
    /// </summary>
    public readonly struct EstadoFiscalResolvido
    {
        public EstadoFiscalParaCloud Estado { get; }
        public FonteDecisaoFiscal? Fonte { get; }
        public string Motivo { get; }

        public EstadoFiscalResolvido(
            EstadoFiscalParaCloud estado,
            FonteDecisaoFiscal? fonte,
            string motivo)
        {
            Estado = estado;
            Fonte = fonte;
            Motivo = motivo ?? string.Empty;
        }

        /// <summary>Aprovado/decidido pelo SEFAZ.</summary>
        public bool ViaSefaz
            => Fonte == FonteDecisaoFiscal.Sefaz;

        /// <summary>Extraído do XML armazenado.</summary>
        public bool ViaXmlEvidencia
            => Fonte == FonteDecisaoFiscal.XmlEvidencia;

        /// <summary>Sem decisão conclusiva — nenhuma fonte válida forneceu o estado.</summary>
        public bool SemEvidencia
            => Fonte == null;

        public static EstadoFiscalResolvido DeSefaz(EstadoFiscalParaCloud estado, string motivo)
            => new EstadoFiscalResolvido(estado, FonteDecisaoFiscal.Sefaz, motivo);

        public static EstadoFiscalResolvido DeXmlEvidencia(EstadoFiscalParaCloud estado, string motivo)
            => new EstadoFiscalResolvido(estado, FonteDecisaoFiscal.XmlEvidencia, motivo);

        public static EstadoFiscalResolvido SemFonte(EstadoFiscalParaCloud estado, string motivo)
            => new EstadoFiscalResolvido(estado, null, motivo);
    }
}
