/*
 * Extends IXml with the CT-e parties. Remetente, expedidor, recebedor, destinatário and outros
 * each appear as a Receiver, with one IsTomador flag per party for finding the service taker. It
 * also adds cargo weights and the start and end municipality codes.
 */
using System;
using System.Collections.Generic;
using InvoiceOne.DI.Processes;

namespace InvoiceOne.DI.Importers.Xmls
{
    // Implementada por Cte104Xml, Cte300Xml, Cte400Xml.
    public interface IXmlCte : IXml
    {
        string CodigoProdObs { get; }
        string Dest_xNome { get; }
        Receiver Destinatario { get; }
        string DestItem { get; }
        string EmitCnpj { get; }
        string EmitNome { get; }
        string EmitterItem { get; }
        bool EmitterPaisSpecified { get; }
        string ExpedCpf { get; }
        Receiver Expedidor { get; }
        string ExpedIe { get; }
        string IbgeCodeMuniFim { get; }
        string IbgeCodeMuniIni { get; }
        string InfAdic { get; }
        bool IsTomadorDestinatario { get; }
        bool IsTomadorExpeditor { get; }
        bool IsTomadorOutros { get; }
        bool IsTomadorRecebedor { get; }
        bool IsTomadorRemetente { get; }
        /// <summary>
        /// Takes the receipt-setting user fields, each with its XPath and target table, and returns
        /// tuples of a field, an int and an object value; IXmlCteOs declares the same signature.
        /// </summary>
        List<Tuple<ReceiptSettingUserField, int, object>> ObterValores(List<ReceiptSettingUserField> userFields);
        Receiver Outros { get; }
        decimal PesoBrutoCarga { get; }
        decimal PesoLiquidoCarga { get; }
        string RecebCnpj { get; }
        string RecebCpf { get; }
        Receiver Recebedor { get; }
        string RecebIe { get; }
        string RemCpf { get; }
        Receiver Remetente { get; }
        string RemIe { get; }
        string Toma4Cnpj { get; }
        string Toma4Ie { get; }
    }
}
