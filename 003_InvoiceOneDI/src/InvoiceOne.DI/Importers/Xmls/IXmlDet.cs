/*
 * Layout-neutral read contract for one product line, so importers can take codes, quantities,
 * values, taxes and the nested Comb, InfRastro, Med and DI arrays from any implementing reader in
 * the same way. Codes and dates stay strings while quantities and amounts are decimals.
 */
using System;

namespace InvoiceOne.DI.Importers.Xmls
{
    // Implementada por Cte104DetXml, Cte300DetXml, Cte400DetXml, Nf3e100DetXml, NfcomDetXml, Nfe200DetXml, Nfe310DetXml, Nfe400DetXml.
    public interface IXmlDet
    {
        string cBarra { get; }
        string cBenef { get; }
        string cEAN { get; }
        string cEANTrib { get; }
        string CEST { get; }
        string CFOP { get; }
        string CNPJFab { get; }
        IXmlComb[] Comb { get; }
        string cProd { get; }
        string EXTIPI { get; }
        IXmlDetImposto Imposto { get; }
        string indEscala { get; }
        string infAdProd { get; }
        IXmlRastro[] InfRastro { get; }
        IXmlDetMed[] Med { get; }
        string NCM { get; }
        string nItemPed { get; }
        decimal qCom { get; }
        decimal qTrib { get; }
        string uCom { get; }
        string uTrib { get; }
        decimal vDesc { get; }
        decimal vFrete { get; }
        decimal vOutro { get; }
        decimal vProd { get; }
        decimal vSeg { get; }
        decimal vUnCom { get; }
        decimal vUnTrib { get; }
        string xPed { get; }
        string xProd { get; }
        /// <summary>
        /// The only settable member, so a caller can attach or replace an item's DI array after the
        /// reader has built it.
        /// </summary>
        IXmlDI[] DI { get; set; }
    }
}
