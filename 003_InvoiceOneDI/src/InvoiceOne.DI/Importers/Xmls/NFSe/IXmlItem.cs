/*
 * Per-service-line contract for the NFS-e readers: amounts and rates are decimals and codes are
 * strings. ObterItemPeloCodAtividade is a fixed per-reader flag (true for DSF items, false for
 * national ones), and QuantidadeUnidade is the only member with a setter.
 */
using System;

namespace InvoiceOne.DI.Importers.Xmls.NFSe
{
    // Implementada por BethaItem, XmlItem.
    public interface IXmlItem
    {
        decimal AliquotaServico { get; }
        string CodigoServico { get; }
        string CodigoUnidade { get; }
        string DescricaoServico { get; }
        string LocalPrestacaoServico { get; }
        bool ObterItemPeloCodAtividade { get; }
        string SituacaoTributaria { get; }
        string TributadoMunPrestador { get; }
        decimal ValorDeducao { get; }
        decimal ValorIssrf { get; }
        decimal ValorTributavel { get; }
        decimal ValorUnitario { get; }
        int QuantidadeUnidade { get; set; }
    }
}
