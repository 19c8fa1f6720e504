/*
 * Contract that lets the importer handle each NFS-e layout in the same way: the raw text goes into
 * XmlString, IsValidXml checks it, Deserializer parses it, and flat getters then expose issuer,
 * taker, totals, withheld taxes and Items. In NacionalMapper the data getters walk the parsed
 * tree, so XmlString must be set before Deserializer, and Deserializer must run before any data
 * getter.
 */
using System;
using InvoiceOne.DI.Importers.Xmls;

namespace InvoiceOne.DI.Importers.Xmls.NFSe
{
    // Implementada por DsfLoteMapper, DsfNotasDoLote, EventoNacional, XmlNfseFromJson, XmlRioDeBauruSP.
    public interface IXmlNfse
    {
        string BairroPrestador { get; }
        string BairroTomador { get; }
        string CepPrestador { get; }
        string CepTomador { get; }
        string ChaveNfse { get; }
        string CidadePrestador { get; }
        string CidadeTomador { get; }
        string CodigoIbgePrestador { get; }
        string ComplementoPrestador { get; }
        string ComplementoTomador { get; }
        string CpfCnpjPrestador { get; }
        string CpfCnpjTomador { get; }
        string DddComercialTomador { get; }
        string DddFaxTomador { get; }
        string DddResidencialTomador { get; }
        /// <summary>
        /// Parses XmlString into the reader's own model, which the data getters then read from.
        /// </summary>
        void Deserializer();
        string EmailTomador { get; }
        string FaxTomador { get; }
        string HoraNfse { get; }
        string IePrestador { get; }
        string IeTomador { get; }
        string InscricaoMunicipalPrestador { get; }
        /// <summary>
        /// Structure check on XmlString; NacionalMapper logs any load error and returns false
        /// instead of throwing.
        /// </summary>
        bool IsValidXml();
        IXmlItem[] Items { get; }
        string LocalPrestacao { get; }
        string LogradouroTomador { get; }
        string LougradoroNumeroTomador { get; }
        string NomeFantasiaPrestador { get; }
        string NomeFantasiaTomador { get; }
        string NumeroNfse { get; }
        string Observacao { get; }
        /// <summary>
        /// Hands back the raw text; NacionalMapper returns XmlString as it was stored.
        /// </summary>
        string ObterXml();
        string PaisPrestador { get; }
        string PontoReferenciaTomador { get; }
        string RazaoSocialPrestador { get; }
        string RazaoSocialTomador { get; }
        string RootTag { get; }
        string SerieNfse { get; }
        string SimplesNacionalPrestador { get; }
        string SimplesNacionalTomador { get; }
        string SubStr { get; }
        string TelefoneComercialTomador { get; }
        string TelefonePrestador { get; }
        string TelefoneResidencialTomador { get; }
        string TipoIdentificacaoTomador { get; }
        string UfPrestador { get; }
        string UfTomador { get; }
        decimal ValorCofins { get; }
        decimal ValorContribuicaoSocial { get; }
        decimal ValorCsll { get; }
        decimal ValorDesconto { get; }
        decimal ValorInss { get; }
        decimal ValorIr { get; }
        decimal ValorPis { get; }
        decimal ValorReembolsado { get; }
        decimal ValorRps { get; }
        decimal ValorTotal { get; }
        string XmlString { get; set; }
        /// <summary>
        /// Settable so a caller can override the parsed date; in NacionalMapper the override then
        /// wins on every read.
        /// </summary>
        DateTime DataNfse { get; set; }
        XmlTypeEnum XmlType { get; }
    }
}
