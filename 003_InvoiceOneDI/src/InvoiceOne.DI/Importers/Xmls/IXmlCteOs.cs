/*
 * Extends IXml for the CT-e OS: the taker's full identification and address come as flat Toma*
 * strings rather than as a Receiver. It also adds the start and end municipality codes and the
 * ICMS CST.
 */
using System;
using System.Collections.Generic;

namespace InvoiceOne.DI.Importers.Xmls
{
    // Implementada por CteOs300Xml, CteOs400Xml.
    public interface IXmlCteOs : IXml
    {
        string CstIcms { get; }
        string IbgeCodeMuniFim { get; }
        string IbgeCodeMuniIni { get; }
        /// <summary>
        /// Same user-field lookup as IXmlCte.ObterValores, with the same tuple shape.
        /// </summary>
        List<Tuple<ReceiptSettingUserField, int, object>> ObterValores(List<ReceiptSettingUserField> userFields);
        string TomaBairro { get; }
        string TomaCep { get; }
        string TomaCMun { get; }
        string TomaCnpj { get; }
        string TomaCPais { get; }
        string TomaCpf { get; }
        string TomaFone { get; }
        string TomaIe { get; }
        string TomaNome { get; }
        string TomaNomeFant { get; }
        string TomaNro { get; }
        string TomaUf { get; }
        string TomaXCompl { get; }
        string TomaXLgr { get; }
        string TomaXMun { get; }
        string TomaXPais { get; }
    }
}
