/*
 * Reads an authorized fiscal-note XML and turns it into header data (DadosNotaFiscalXmlAutorizado)
 * and per-item tax data (ItemNotaFiscalXmlAutorizado). The XML comes from one of two places: the
 * compressed XmlSefaz bytes of a Process record, reloaded from the database when the bytes are
 * empty, or a procNFe/procNFCE file under the company's PathToSefazXml folder. The public entry
 * points first locate the content, then check it with LerConteudo, and read items with
 * LerItensDeConteudo only when the header says Autorizada. Parsing errors inside those two readers
 * come back as null or an empty list. NotaFiscalReformaTributariaItem is a separate row model
 * filled from a DataRow.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using InvoiceOne.DI;
using InvoiceOne.DI.Processes;
using InvoiceOne.DI.Settings;
using TaxOne.Tipos;

namespace InvoiceOne.UI.Services
{
    /// <summary>
    /// Stateless helper; every XML lookup goes through the NsNfe namespace, so elements outside
    /// that namespace are not found at all.
    /// </summary>
    public static class NotaFiscalXmlAutorizadoLeitor
    {
        private static readonly XNamespace NsNfe = "http://www.portalfiscal.inf.br/nfe";
        /// <summary>
        /// A cStat value counts as authorized only if it is one of these strings, matched exactly.
        /// </summary>
        private static readonly string[] StatusAutorizadosSefaz = { "100", "150" };

        /// <summary>
        /// Maps tPag codes to display text for DescricaoFormaPagamento; any code not listed is
        /// shown as its raw value. The table is public and mutable.
        /// </summary>
        public static readonly Dictionary<string, string> DescricoesTpPag = new Dictionary<string, string>
        {
            { "01", "Dinheiro" },
            { "02", "Cheque" },
            { "03", "Cartão de Crédito" },
            { "04", "Cartão de Débito" },
            { "05", "Crédito Loja" },
            { "10", "Vale Alimentação" },
            { "11", "Vale Refeição" },
            { "12", "Vale Presente" },
            { "13", "Vale Combustível" },
            { "14", "Duplicata Mercantil" },
            { "15", "Boleto Bancário" },
            { "16", "Depósito Bancário" },
            { "17", "PIX" },
            { "18", "Transferência Bancária" },
            { "19", "Programa de Fidelidade" },
            { "90", "Sem Pagamento" },
            { "99", "Outros" }
        };

        /// <summary>
        /// The XML stored in the Process wins over the file on disk. The file is tried only when
        /// that stored XML is empty and both the setting and KeyNfe are present. Returns null when
        /// no source has content.
        /// </summary>
        public static string ObterConteudoXmlAutorizado(Process process, SettingCompany setting)
        {
            if (process == null)
            {
                return null;
            }

            var conteudo = ObterXmlSefazDoProcesso(process);
            if (!string.IsNullOrWhiteSpace(conteudo))
            {
                return conteudo;
            }

            if (setting == null || string.IsNullOrWhiteSpace(process.KeyNfe))
            {
                return null;
            }

            var caminhoXml = ObterCaminhoXmlAutorizado(setting, process.KeyNfe);
            if (string.IsNullOrWhiteSpace(caminhoXml) || !File.Exists(caminhoXml))
            {
                return null;
            }

            // This read sits outside any try block, so an I/O error here reaches the caller.
            return File.ReadAllText(caminhoXml);
        }

        public static string ObterXmlSefazDoProcesso(Process process)
        {
            if (process == null)
            {
                return null;
            }

            // Callers may pass a Process loaded without its XmlSefaz bytes, so the record is
            // fetched again by BatchId. The ?? keeps the caller's instance when the lookup returns
            // null.
            if (process.XmlSefaz == null || process.XmlSefaz.Length == 0)
            {
                process = DBInvOne.GetByKey<Process>(process.BatchId, "Processo") ?? process;
            }

            if (process.XmlSefaz == null || process.XmlSefaz.Length == 0)
            {
                return null;
            }

            // XmlSefaz is stored compressed; UnZipStr turns the bytes back into XML text.
            return TaxOne.Tipos.StringExtentions.UnZipStr(process.XmlSefaz);
        }

        /// <summary>
        /// Convenience overload that loads the Process by batch id first. A null result flows into
        /// the other overload, which returns null.
        /// </summary>
        public static string ObterXmlSefazDoProcesso(long batchId)
        {
            return ObterXmlSefazDoProcesso(DBInvOne.GetByKey<Process>(batchId, "Processo"));
        }

        public static string ObterCaminhoXmlAutorizado(SettingCompany setting, string keyNfe)
        {
            if (setting == null || string.IsNullOrWhiteSpace(setting.PathToSefazXml) || string.IsNullOrWhiteSpace(keyNfe))
            {
                return null;
            }

            // The procNFe name is checked before procNFCE. When both files exist, the procNFe one
            // is returned; when neither does, FirstOrDefault gives null.
            var caminhos = new[]
            {
                Path.Combine(setting.PathToSefazXml, $"procNFe{keyNfe}.xml"),
                Path.Combine(setting.PathToSefazXml, $"procNFCE{keyNfe}.xml")
            };

            return caminhos.FirstOrDefault(File.Exists);
        }

        public static IReadOnlyList<ItemNotaFiscalXmlAutorizado> ObterItensAutorizados(Process process, SettingCompany setting)
        {
            var conteudo = ObterConteudoXmlAutorizado(process, setting);
            if (string.IsNullOrWhiteSpace(conteudo))
            {
                return Array.Empty<ItemNotaFiscalXmlAutorizado>();
            }

            // processoJaAutorizado is true here, so Autorizada is always true once parsing
            // succeeds. This check therefore only rejects content that fails to parse or has no
            // infNFe element.
            var dados = LerConteudo(conteudo, process?.KeyNfe, processoJaAutorizado: true);
            if (dados == null || !dados.Autorizada)
            {
                return Array.Empty<ItemNotaFiscalXmlAutorizado>();
            }

            return LerItensDeConteudo(conteudo);
        }

        public static IReadOnlyList<ItemNotaFiscalXmlAutorizado> ObterItensAutorizados(SettingCompany setting, string keyNfe)
        {
            if (setting == null || string.IsNullOrWhiteSpace(keyNfe))
            {
                return Array.Empty<ItemNotaFiscalXmlAutorizado>();
            }

            var caminhoXml = ObterCaminhoXmlAutorizado(setting, keyNfe);
            if (string.IsNullOrWhiteSpace(caminhoXml))
            {
                return Array.Empty<ItemNotaFiscalXmlAutorizado>();
            }

            // Unlike the Process overload, this path relies on the file's own cStat to decide
            // authorization. The file is then read a second time for the items.
            var dados = Ler(caminhoXml);
            if (dados == null || !dados.Autorizada)
            {
                return Array.Empty<ItemNotaFiscalXmlAutorizado>();
            }

            return LerItensDeConteudo(File.ReadAllText(caminhoXml));
        }

        public static DadosNotaFiscalXmlAutorizado Ler(string caminhoXml)
        {
            if (string.IsNullOrWhiteSpace(caminhoXml) || !File.Exists(caminhoXml))
            {
                return null;
            }

            try
            {
                return LerConteudo(File.ReadAllText(caminhoXml), caminhoXml: caminhoXml);
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Returns null for blank text, for XML without infNFe, and for any exception during
        /// parsing. processoJaAutorizado forces Autorizada to true whatever cStat holds.
        /// keyNfeFallback is used only when neither chNFe nor the Id attribute yields a key.
        /// </summary>
        public static DadosNotaFiscalXmlAutorizado LerConteudo(
            string conteudoXml,
            string keyNfeFallback = null,
            bool processoJaAutorizado = false,
            string caminhoXml = null)
        {
            if (string.IsNullOrWhiteSpace(conteudoXml))
            {
                return null;
            }

            try
            {
                var doc = XDocument.Parse(conteudoXml);
                var infNfe = doc.Descendants(NsNfe + "infNFe").FirstOrDefault();
                if (infNfe == null)
                {
                    return null;
                }

                // Takes the first cStat anywhere in the document, not only inside infNFe.
                var cStat = doc.Descendants(NsNfe + "cStat").FirstOrDefault()?.Value;
                var autorizada = processoJaAutorizado ||
                                 (!string.IsNullOrWhiteSpace(cStat) &&
                                  StatusAutorizadosSefaz.Contains(cStat));

                var chaveNota = doc.Descendants(NsNfe + "chNFe").FirstOrDefault()?.Value;
                if (string.IsNullOrWhiteSpace(chaveNota))
                {
                    var idAttribute = infNfe.Attribute("Id")?.Value;
                    // The Id attribute's NFe prefix is stripped case-insensitively, for example
                    // "NFeABC" becomes "ABC". An Id without that prefix is used as it is.
                    chaveNota = !string.IsNullOrWhiteSpace(idAttribute) && idAttribute.StartsWith("NFe", StringComparison.OrdinalIgnoreCase)
                        ? idAttribute.Substring(3)
                        : idAttribute;
                }

                if (string.IsNullOrWhiteSpace(chaveNota))
                {
                    chaveNota = keyNfeFallback;
                }

                var ide = infNfe.Element(NsNfe + "ide");
                var numero = ide?.Element(NsNfe + "nNF");
                // Serial is filled from the nNF element's value. A missing ide or nNF gives 0.
                var serie = numero?.Value.To<int>() ?? 0;

                var dataEmissao = ObterDataEmissao(
                    ide?.Element(NsNfe + "dhEmi")?.Value,
                    ide?.Element(NsNfe + "dEmi")?.Value);

                // A missing finNFe defaults to 1, which DescricaoFinalidade shows as "Normal".
                var finNFe = ide?.Element(NsNfe + "finNFe")?.Value.To<int>() ?? 1;

                var dest = infNfe.Element(NsNfe + "dest");
                var cardCode = ObterDocumentoParceiro(dest);
                var cardName = dest?.Element(NsNfe + "xNome")?.Value;

                var transp = infNfe.Element(NsNfe + "transp");
                // A missing modFrete becomes -1, which falls to the default branch and yields an
                // empty description.
                var modFrete = transp?.Element(NsNfe + "modFrete")?.Value.To<int>() ?? -1;

                var vNf = infNfe.Descendants(NsNfe + "vNF").FirstOrDefault()?.Value.ParseDecimalXml() ?? 0m;

                var payments = infNfe.Descendants(NsNfe + "detPag").ToList();

                // indPag values are collected from each detPag, with duplicates removed. Only when
                // none has one is the ide-level indPag used instead.
                var indPags = payments
                    .Select(d => d.Element(NsNfe + "indPag")?.Value)
                    .Where(v => v != null)
                    .Distinct()
                    .ToList();
                if (indPags.Count == 0)
                {
                    var indPagInf = ide?.Element(NsNfe + "indPag")?.Value;
                    if (!string.IsNullOrWhiteSpace(indPagInf))
                    {
                        indPags.Add(indPagInf);
                    }
                }

                var tPags = payments
                    .Select(d => d.Element(NsNfe + "tPag")?.Value)
                    .Where(v => v != null)
                    .Distinct()
                    .ToList();

                var condicaoPagamento = DescricaoCondicaoPagamento(indPags);

                // When no indPag is known, the payment condition is inferred from the cobr/dup
                // installments instead.
                if (string.IsNullOrWhiteSpace(condicaoPagamento))
                {
                    condicaoPagamento = DescricaoCondicaoPagamentoDeDuplicatas(infNfe, dataEmissao);
                }

                // A note with installments but no tPag is labelled with code 14, which
                // DescricoesTpPag shows as "Duplicata Mercantil".
                if (tPags.Count == 0 && PossuiDuplicatas(infNfe))
                {
                    tPags.Add("14");
                }

                var formaPagamento = DescricaoFormaPagamento(tPags);

                return new DadosNotaFiscalXmlAutorizado
                {
                    KeyNfe = chaveNota,
                    Serial = serie,
                    DocDate = dataEmissao,
                    CardCode = cardCode,
                    CardName = cardName,
                    Autorizada = autorizada,
                    CaminhoXml = caminhoXml,
                    ValorNF = vNf,
                    FinalidadeNF = DescricaoFinalidade(finNFe),
                    ModalidadeFrete = DescricaoModalidadeFrete(modFrete),
                    CondicaoPagamento = condicaoPagamento,
                    FormaPagamento = formaPagamento,
                    TPags = tPags
                };
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Codes outside 1 to 4 give an empty string rather than an error.
        /// </summary>
        private static string DescricaoFinalidade(int finNFe)
        {
            switch (finNFe)
            {
                case 1:
                    return "Normal";
                case 2:
                    return "Complementar";
                case 3:
                    return "Ajuste";
                case 4:
                    return "Devolução/Retorno";
                default:
                    return string.Empty;
            }
        }

        private static string DescricaoModalidadeFrete(int modFrete)
        {
            switch (modFrete)
            {
                case 0:
                    return "CIF (por conta do emitente)";
                case 1:
                    return "FOB (por conta do destinatário)";
                case 2:
                    return "Por conta de terceiros";
                case 3:
                    return "Transporte próprio (remetente)";
                case 4:
                    return "Transporte próprio (destinatário)";
                case 9:
                    return "Sem frete";
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// "0" and "1" take priority over any other code. For example, ["0","2"] gives "À vista",
        /// while ["2","5"] gives "Outros / 5", because only codes other than 0 and 1 reach
        /// MapearIndPagDesconhecido.
        /// </summary>
        private static string DescricaoCondicaoPagamento(List<string> indPags)
        {
            if (indPags == null || indPags.Count == 0)
            {
                return string.Empty;
            }

            var temVista = indPags.Contains("0");
            var temPrazo = indPags.Contains("1");

            if (temVista && temPrazo)
            {
                return "À vista / A prazo";
            }

            if (temPrazo)
            {
                return "A prazo";
            }

            if (temVista)
            {
                return "À vista";
            }

            var desconhecidos = indPags.Select(MapearIndPagDesconhecido).ToList();
            return string.Join(" / ", desconhecidos);
        }

        /// <summary>
        /// Only "2" is translated; any other code passes through unchanged.
        /// </summary>
        private static string MapearIndPagDesconhecido(string indPag)
        {
            if (indPag == "2")
            {
                return "Outros";
            }

            return indPag;
        }

        /// <summary>
        /// True only when cobr has at least one dup child. A cobr element with no dup counts as
        /// none.
        /// </summary>
        private static bool PossuiDuplicatas(XElement infNfe)
        {
            if (infNfe == null)
            {
                return false;
            }

            var cobr = infNfe.Element(NsNfe + "cobr");
            return cobr?.Elements(NsNfe + "dup").Any() == true;
        }

        /// <summary>
        /// More than one installment always reads as "A prazo (n parcelas)", for example 3 dup
        /// elements give "A prazo (3 parcelas)". A single installment with a missing or non
        /// yyyy-MM-dd dVenc reads as plain "A prazo".
        /// </summary>
        private static string DescricaoCondicaoPagamentoDeDuplicatas(XElement infNfe, DateTime docDate)
        {
            var duplicatas = infNfe?.Element(NsNfe + "cobr")?.Elements(NsNfe + "dup").ToList();
            if (duplicatas == null || duplicatas.Count == 0)
            {
                return string.Empty;
            }

            if (duplicatas.Count > 1)
            {
                return $"A prazo ({duplicatas.Count} parcelas)";
            }

            var dVenc = duplicatas[0].Element(NsNfe + "dVenc")?.Value;
            if (string.IsNullOrWhiteSpace(dVenc))
            {
                return "A prazo";
            }

            if (!DateTime.TryParseExact(dVenc, "yyyy-MM-dd", CultureInfo.InvariantCulture,
                    DateTimeStyles.None, out var vencimento))
            {
                return "A prazo";
            }

            // A due date on or before the issue date means "À vista". When the issue date is
            // default, because no emission date could be parsed, the comparison is skipped and the
            // installment stays "A prazo".
            if (docDate != default && vencimento.Date <= docDate.Date)
            {
                return "À vista";
            }

            // In this format string, "/" is replaced by the current culture's date separator.
            return $"A prazo - venc. {vencimento:dd/MM/yyyy}";
        }

        /// <summary>
        /// Each code is translated through DescricoesTpPag or kept raw, then joined with " / " in
        /// first-seen order. For example, ["17","99"] gives "PIX / Outros".
        /// </summary>
        private static string DescricaoFormaPagamento(List<string> tPags)
        {
            if (tPags == null || tPags.Count == 0)
            {
                return string.Empty;
            }

            var descricoes = tPags
                .Select(codigo => DescricoesTpPag.TryGetValue(codigo, out var descricao) ? descricao : codigo)
                .ToList();

            return string.Join(" / ", descricoes);
        }

        /// <summary>
        /// dhEmi is preferred over dEmi. Returns default(DateTime) when neither parses, which
        /// DescricaoCondicaoPagamentoDeDuplicatas treats as an unknown date.
        /// </summary>
        private static DateTime ObterDataEmissao(string dhEmi, string dEmi)
        {
            if (!string.IsNullOrWhiteSpace(dhEmi))
            {
                if (DateTimeOffset.TryParse(dhEmi, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out var dataComFuso))
                {
                    // DateTimeOffset.DateTime keeps the clock time as written, without converting
                    // the offset. The date is therefore the calendar day in the note's own time
                    // zone.
                    return dataComFuso.DateTime.Date;
                }

                if (DateTime.TryParse(dhEmi, CultureInfo.InvariantCulture, DateTimeStyles.None, out var dataLocal))
                {
                    return dataLocal.Date;
                }
            }

            if (!string.IsNullOrWhiteSpace(dEmi) &&
                DateTime.TryParseExact(dEmi, "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out var data))
            {
                return data.Date;
            }

            return default;
        }

        /// <summary>
        /// CNPJ takes priority, then CPF, then idEstrangeiro. A blank CNPJ or CPF falls through to
        /// the next element.
        /// </summary>
        private static string ObterDocumentoParceiro(XElement dest)
        {
            if (dest == null)
            {
                return null;
            }

            var cnpj = dest.Element(NsNfe + "CNPJ")?.Value;
            if (!string.IsNullOrWhiteSpace(cnpj))
            {
                return cnpj;
            }

            var cpf = dest.Element(NsNfe + "CPF")?.Value;
            if (!string.IsNullOrWhiteSpace(cpf))
            {
                return cpf;
            }

            return dest.Element(NsNfe + "idEstrangeiro")?.Value;
        }

        /// <summary>
        /// Parses the XML separately from LerConteudo. Any exception discards the whole list and
        /// returns it empty, not partially filled.
        /// </summary>
        private static IReadOnlyList<ItemNotaFiscalXmlAutorizado> LerItensDeConteudo(string conteudoXml)
        {
            try
            {
                var doc = XDocument.Parse(conteudoXml);
                var itens = doc.Descendants(NsNfe + "det");
                var lista = new List<ItemNotaFiscalXmlAutorizado>();

                foreach (var det in itens)
                {
                    var nItemAttr = det.Attribute("nItem")?.Value;
                    // A det without a numeric nItem attribute is skipped, as is one without prod,
                    // so items are never added without an NItem.
                    if (!int.TryParse(nItemAttr, NumberStyles.Integer, CultureInfo.InvariantCulture, out var nItem))
                    {
                        continue;
                    }

                    var prod = det.Element(NsNfe + "prod");
                    if (prod == null)
                    {
                        continue;
                    }

                    var descricao = prod.Element(NsNfe + "xProd")?.Value ?? string.Empty;
                    var qComStr = prod.Element(NsNfe + "qCom")?.Value;
                    // A missing or blank qCom gives quantity 0. A missing uCom defaults to "UN"
                    // before MaxLength(6) is applied.
                    var qdeNota = !string.IsNullOrWhiteSpace(qComStr) ? qComStr.ParseDecimalXml() : 0m;
                    var uComStr = prod.Element(NsNfe + "uCom")?.Value ?? "UN";

                    // vIBS and vCBS are searched anywhere below det, and only the first match of
                    // each is used.
                    var vIbs = det.Descendants(NsNfe + "vIBS").FirstOrDefault();
                    var vCbs = det.Descendants(NsNfe + "vCBS").FirstOrDefault();

                    var item = new ItemNotaFiscalXmlAutorizado
                    {
                        NItem = nItem,
                        Descricao = descricao,
                        VIBSNota = vIbs != null ? vIbs.Value.ParseDecimalXml() : 0m,
                        VCBSNota = vCbs != null ? vCbs.Value.ParseDecimalXml() : 0m,
                        QtdeNota = qdeNota,
                        UnidadeNota = uComStr.MaxLength(6)
                    };

                    // Credit fields stay at their defaults unless gCredPresOper exists. The IBS
                    // and CBS subgroups are each optional, so either may be filled while the other
                    // is not.
                    var gCredPresOper = det.Descendants(NsNfe + "gCredPresOper").FirstOrDefault();
                    if (gCredPresOper != null)
                    {
                        item.PossuiCreditoPresumido = true;
                        item.VBCCredPresNota = ObterDecimal(gCredPresOper.Element(NsNfe + "vBCCredPres"));
                        item.CCredPresNota = gCredPresOper.Element(NsNfe + "cCredPres")?.Value;

                        var ibsCredPres = gCredPresOper.Element(NsNfe + "gIBSCredPres");
                        if (ibsCredPres != null)
                        {
                            item.PCredPresIBS = ObterDecimal(ibsCredPres.Element(NsNfe + "pCredPres"));
                            item.VCredPresIBS = ObterDecimal(ibsCredPres.Element(NsNfe + "vCredPres"));
                            item.VCredPresCondSusIBS = ObterDecimal(ibsCredPres.Element(NsNfe + "vCredPresCondSus"));
                        }

                        var cbsCredPres = gCredPresOper.Element(NsNfe + "gCBSCredPres");
                        if (cbsCredPres != null)
                        {
                            item.PCredPresCBS = ObterDecimal(cbsCredPres.Element(NsNfe + "pCredPres"));
                            item.VCredPresCBS = ObterDecimal(cbsCredPres.Element(NsNfe + "vCredPres"));
                            item.VCredPresCondSusCBS = ObterDecimal(cbsCredPres.Element(NsNfe + "vCredPresCondSus"));
                        }
                    }

                    lista.Add(item);
                }

                return lista;
            }
            catch
            {
                return Array.Empty<ItemNotaFiscalXmlAutorizado>();
            }
        }

        /// <summary>
        /// A missing element and a blank value both give 0m.
        /// </summary>
        private static decimal ObterDecimal(XElement elemento)
        {
            if (elemento == null || string.IsNullOrWhiteSpace(elemento.Value))
            {
                return 0m;
            }

            return elemento.Value.ParseDecimalXml();
        }
    }

    public class NotaFiscalReformaTributariaItem
    {
        public int CompanyId { get; set; }

        public string CompanyName { get; set; }

        public long ProcessBatchId { get; set; }

        public long BatchId { get; set; }

        public int DocEntry { get; set; }

        public int Serial { get; set; }

        public int DocType { get; set; }

        public DateTime DocDate { get; set; }

        public string KeyNfe { get; set; }

        public string CardCode { get; set; }

        public string CardName { get; set; }

        /// <summary>
        /// Every column read with Field&lt;T&gt; must exist. For value types it must also be
        /// non-null, because Field&lt;T&gt; throws on DBNull for a non-nullable type. CompanyName
        /// is the only column checked for existence and becomes null when absent.
        /// </summary>
        public static NotaFiscalReformaTributariaItem FromDataRow(System.Data.DataRow row)
        {
            return new NotaFiscalReformaTributariaItem
            {
                ProcessBatchId = row.Field<long>(Process.FieldsName.BatchId),
                BatchId = row.Field<long>(Process.FieldsName.BatchId),
                CompanyId = row.Field<int>(Process.FieldsName.CompanyId),
                CompanyName = row.Table.Columns.Contains("CompanyName") ? row["CompanyName"].To<string>() : null,
                DocEntry = row.Field<int>(Nampula.DI.B1.Documents.Document.FieldsName.DocEntry),
                Serial = row.Field<int>(Nampula.DI.B1.Documents.Document.FieldsName.Serial),
                DocType = row.Field<int>(Process.FieldsName.DocType),
                DocDate = row.Field<DateTime>(Nampula.DI.B1.Documents.Document.FieldsName.DocDate),
                KeyNfe = row[Process.FieldsName.KeyNfe].To<string>(),
                CardCode = row[Nampula.DI.B1.Documents.Document.FieldsName.CardCode].To<string>(),
                CardName = row[Nampula.DI.B1.Documents.Document.FieldsName.CardName].To<string>()
            };
        }
    }
}
