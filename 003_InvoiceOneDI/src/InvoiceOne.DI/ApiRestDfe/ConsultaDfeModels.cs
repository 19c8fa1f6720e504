/*
 * Plain data shapes for querying NF-e records and returning their details. Parametros carries the
 * query filters, paging values and flags such as comHistorico. ParametrosJason wraps a single
 * string payload. DadosDaNfe is one returned document, with its history entries kept as a list of
 * DadosHistNfe. NotaFiscalConsultaRetornoHistorico is a history record that keeps typed values
 * (long, int, DateTime) rather than strings. None of these classes has a constructor or any logic.
 */
using TaxOne.DI.Helpers;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace InvoiceOne.DI.ApiRestDfe
{
    /// <summary>
    /// Its batch, environment and status ids are numeric and DateAdd is a DateTime, unlike the
    /// all-string DadosDaNfe.
    /// </summary>
    public class NotaFiscalConsultaRetornoHistorico
    {
        public long BatchId { get; set; }
        public int EnviromentId { get; set; }
        public int StatusId { get; set; }
        public string Hist { get; set; }
        public DateTime DateAdd { get; set; }
        public string UserName { get; set; }
        public string Machine { get; set; }
        public string KeyNfe { get; set; }
        public string ProtocolNumber { get; set; }
        public string Protocolo { get; set; }

    }

    /// <summary>
    /// With Newtonsoft's default settings, JSON keys would match these lower-case names exactly, so
    /// renaming a property changes the key.
    /// </summary>
    public class Parametros
    {
        public int entidadeId { get; set; }
        public int bplId { get; set; }
        public int numeroDocumento { get; set; }
        public int tipoDocumento { get; set; }
        /// <summary>
        /// Both dates are plain strings, so no format or range is checked here.
        /// </summary>
        public string datainicial { get; set; }
        public string datafinal { get; set; }
        public string cardcode { get; set; }
        public int status { get; set; }
        public string ambiente { get; set; }
        public string chave { get; set; }
        public string usuario { get; set; }
        public int pagina { get; set; }
        public int tamanho { get; set; }
        public long batchId { get; set; }
        public bool isCc { get; set; }
        public bool comHistorico { get; set; }
        public string cardname { get; set; }
        public string cpfcnpj { get; set; }
    }

    public class ParametrosJason
    {
        public string ArquivoJason { get; set; }
    }

    /// <summary>
    /// Every scalar value, including ids, flags and dates, is a string, so callers must parse it
    /// themselves.
    /// </summary>
    public class DadosDaNfe
    {
        public string BatchId { get; set; }
        public string ExigeImpressao { get; set; }
        public string StatusId { get; set; }
        public string CompanyId { get; set; }
        public string NomeFantasia { get; set; }
        public string CNPJ { get; set; }
        public string DocType { get; set; }
        public string KeyNfe { get; set; }
        public string CreateDate { get; set; }
        public string ModelId { get; set; }
        public string LayoutVersion { get; set; }
        public string DocEntry { get; set; }
        public string DocNum { get; set; }
        public string Serial { get; set; }
        public string Serie { get; set; }
        public string DocDate { get; set; }
        public string CardCode { get; set; }
        public string CardName { get; set; }
        public string CardFName { get; set; }
        public string CnpjCpfParceiro { get; set; }
        public string CANCELED { get; set; }
        public string DocStatus { get; set; }
        public string NumeroDaRota { get; set; }
        /// <summary>
        /// This list has no initializer, so it stays null until something assigns it.
        /// </summary>
        public List<DadosHistNfe> Historico { get; set; }
    }
}
