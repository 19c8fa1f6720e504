/*
 * Turns fiscal document files into DocumentoImpressoraFiscal rows. ImportarNfceSat reads one XML
 * file: it saves a document at once but only queues a cancellation in _xmlCaList.
 * TryUpdateStatusDoc takes a queued item and marks the saved row once that document exists.
 * ImportarCat52 parses every E14 line of a text file before saving any of them. Both importers use
 * Gravar for the duplicate check and MoverPara to move the file, and the ref sequencia counter
 * carries on across calls.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using TaxOne.DI.Entidades.Helpers;
using TaxOne.Tipos.Log;

namespace TaxOne.DI.ImpressoraFiscal.DataImport
{
    // Um cancelamento (evento de cancelamento de NFC-e ou CFeCanc) encontrado ao ler uma pasta; aplicado depois que todos os seus arquivos são lidos.
    public class XmlCancelamento
    {
        public string ChNFe { get; set; }
        public string Arquivo { get; set; }
    }

    // Lê os arquivos das pastas de um ECF para DocumentoImpressoraFiscal: XMLs de NFC-e (procNFe, modelo 65) e de CF-e SAT,
    // e os cupons (E14) dos arquivos CAT 52. Um arquivo lido vai para a subpasta "Processados"; um que não pode ser lido vai
    // para "Erro" e o seu erro é lançado para quem chamou.
    public class ServicoDeImportacaoSat
    {
        private static readonly ILog Log = LogFactory.GetLog("ServicoDeImportacaoSat");

        /// <summary>
        /// Null until the first cancellation is queued. Entries build up across calls on the same
        /// instance, one per file path, and nothing in this class removes them.
        /// </summary>
        public List<XmlCancelamento> _xmlCaList;

        /// <summary>
        /// Parsing sits inside the try, so any bad or missing field moves the file to Erro and
        /// throws. Saving and the move to Processados come after the try, so a failure there leaves
        /// the file where it was.
        /// </summary>
        public void ImportarNfceSat(ECF ecf, string arquivo, string companyDb, bool infLog, ref int sequencia)
        {
            XElement raiz, inf = null;
            string chaveCancelada = null;
            var doc = new DocumentoImpressoraFiscal { DBName = DBTaxOne.Instance.DataBaseName, EcfId = ecf.Id, Entidade = ecf.Entidade, CompanyDb = companyDb, Arquivo = Path.GetFileName(arquivo) };
            try
            {
                raiz = XDocument.Load(arquivo).Root;
                // The switch matches on the local name, so the root is recognised with or without
                // an XML namespace.
                switch (raiz.Name.LocalName)
                {
                    case "nfeProc":
                    case "NFe":
                        inf = Elemento(raiz, "infNFe");
                        if (Texto(inf, "mod") != "65")
                            throw new Exception("O documento não é uma NFC-e (modelo 65)");
                        doc.Modelo = "65";
                        doc.Serie = Texto(inf, "serie");
                        doc.Numero = int.Parse(Texto(inf, "nNF"));
                        // DateTime keeps the clock time written in dhEmi and drops the offset:
                        // "T10:15:00-03:00" gives 10:15.
                        doc.DataEmissao = DateTimeOffset.Parse(Texto(inf, "dhEmi"), CultureInfo.InvariantCulture).DateTime;
                        // Invariant culture reads "12.50" as 12.50 whatever the machine's locale.
                        doc.Valor = decimal.Parse(Texto(inf, "vNF"), CultureInfo.InvariantCulture);
                        break;
                    case "CFe":
                        inf = Elemento(raiz, "infCFe");
                        doc.Modelo = "59";
                        doc.Serie = Texto(inf, "nserieSAT");
                        doc.Numero = int.Parse(Texto(inf, "nCFe"));
                        // dEmi and hEmi together must form exactly 14 digits, date then time, or
                        // ParseExact throws.
                        doc.DataEmissao = DateTime.ParseExact(Texto(inf, "dEmi") + Texto(inf, "hEmi"), "yyyyMMddHHmmss", CultureInfo.InvariantCulture);
                        doc.Valor = decimal.Parse(Texto(inf, "vCFe"), CultureInfo.InvariantCulture);
                        break;
                    case "procEventoNFe":
                    case "evento":
                        // Any other tpEvento is rejected, which sends the file to Erro.
                        if (Texto(raiz, "tpEvento") != "110111")
                            throw new Exception("O evento não é de cancelamento");
                        chaveCancelada = Texto(raiz, "chNFe");
                        break;
                    case "CFeCanc":
                        // A missing chCanc attribute gives null, and Substring then throws, which
                        // also ends in Erro.
                        chaveCancelada = ((string)Elemento(raiz, "infCFe").Attribute("chCanc")).Substring(3);
                        break;
                    default:
                        throw new Exception($"Documento [{raiz.Name.LocalName}] não é NFC-e nem CF-e SAT");
                }
                // Only documents reach this block, since inf is still null for cancellations.
                if (chaveCancelada == null)
                {
                    doc.Chave = ((string)inf.Attribute("Id")).Substring(3);
                    doc.CnpjEmitente = Texto(Elemento(inf, "emit"), "CNPJ");
                }
            }
            catch (Exception ex)
            {
                throw Erro(arquivo, ex);
            }

            if (chaveCancelada != null)
            {
                // A cancellation file is not moved; it stays in its folder until
                // TryUpdateStatusDoc applies it, and reading the same path twice queues it only
                // once.
                _xmlCaList = _xmlCaList ?? new List<XmlCancelamento>();
                if (!_xmlCaList.Any(c => c.Arquivo == arquivo))
                    _xmlCaList.Add(new XmlCancelamento { ChNFe = chaveCancelada, Arquivo = arquivo });
                return;
            }
            // A duplicate is skipped by Gravar, but the file is still moved to Processados.
            Gravar(doc, infLog, ref sequencia);
            MoverPara(arquivo, "Processados");
        }

        // Marca como cancelado o documento gravado da chave do cancelamento; false quando ele ainda não foi importado (o arquivo fica).
        public bool TryUpdateStatusDoc(XmlCancelamento item, string companyDb)
        {
            // Matches on Chave and CompanyDb, so CAT 52 rows, which set neither, are never found
            // here.
            var doc = DBTaxOne.GetAll<DocumentoImpressoraFiscal>(Par(DocumentoImpressoraFiscal.FieldsName.Chave, item.ChNFe),
                Par(DocumentoImpressoraFiscal.FieldsName.CompanyDb, companyDb)).FirstOrDefault();
            if (doc == null)
            {
                Log.WarnFormat("Cancelamento [{0}] aguarda a importação do documento [{1}]", item.Arquivo, item.ChNFe);
                return false;
            }
            doc.Cancelado = true;
            doc.Update();
            MoverPara(item.Arquivo, "Processados");
            return true;
        }

        // Um arquivo CAT 52 (MFD, Ato COTEPE/ICMS 17/04): um documento por registro de cupom E14.
        public void ImportarCat52(ECF ecf, string arquivo, bool infLog, ref int sequencia)
        {
            var extensao = Path.GetExtension(arquivo).ToLowerInvariant();
            if (extensao == ".xml" || extensao == ".zip")
                return; // arquivos de NFC-e/SAT, quando os dois parâmetros usam a mesma pasta
            var docs = new List<DocumentoImpressoraFiscal>();
            try
            {
                // All E14 lines are parsed into the list before any is saved, so one bad line
                // rejects the whole file and nothing from it is written.
                var linhas = File.ReadAllLines(arquivo);
                if (linhas.Length == 0 || !linhas[0].StartsWith("E01"))
                    throw new Exception("O arquivo não começa pelo registro E01 de um arquivo CAT 52");
                // Fixed positions: Serie from 3 for 20 characters, Numero from 52 for 6, the date
                // from 58 for 8, Valor from 108 for 14 in cents, and the cancel flag at 122. A
                // line shorter than 123 characters throws.
                foreach (var linha in linhas.Where(l => l.StartsWith("E14")))
                    docs.Add(new DocumentoImpressoraFiscal
                    {
                        DBName = DBTaxOne.Instance.DataBaseName,
                        EcfId = ecf.Id,
                        Entidade = ecf.Entidade,
                        Modelo = "2D",
                        Serie = linha.Substring(3, 20).Trim(),
                        Numero = int.Parse(linha.Substring(52, 6)),
                        DataEmissao = DateTime.ParseExact(linha.Substring(58, 8), "yyyyMMdd", CultureInfo.InvariantCulture),
                        Valor = decimal.Parse(linha.Substring(108, 14), CultureInfo.InvariantCulture) / 100m,
                        Cancelado = linha[122] == 'S',
                        Arquivo = Path.GetFileName(arquivo)
                    });
            }
            catch (Exception ex)
            {
                throw Erro(arquivo, ex);
            }
            foreach (var doc in docs)
                Gravar(doc, infLog, ref sequencia);
            MoverPara(arquivo, "Processados");
        }

        // Inclui o documento, a não ser que a entidade já o tenha (mesmo modelo, série e número).
        private static void Gravar(DocumentoImpressoraFiscal doc, bool infLog, ref int sequencia)
        {
            // The check ignores CompanyDb and EcfId. sequencia grows only when a row is actually
            // added, so it counts inserts across all calls that share it.
            if (DBTaxOne.GetAll<DocumentoImpressoraFiscal>(Par(DocumentoImpressoraFiscal.FieldsName.Entidade, doc.Entidade),
                Par(DocumentoImpressoraFiscal.FieldsName.Modelo, doc.Modelo), Par(DocumentoImpressoraFiscal.FieldsName.Serie, doc.Serie),
                Par(DocumentoImpressoraFiscal.FieldsName.Numero, doc.Numero)).Any())
                return;
            doc.Add();
            if (infLog)
                Log.InfoFormat("[{0}] Documento modelo {1} série {2} nº {3} importado de [{4}]", sequencia, doc.Modelo, doc.Serie, doc.Numero, doc.Arquivo);
            sequencia++;
        }

        private static Exception Erro(string arquivo, Exception ex)
        {
            // The file is moved before the exception is built; if the move itself fails, that
            // exception propagates instead.
            var destino = MoverPara(arquivo, "Erro");
            return new Exception($"Erro ao ler o arquivo [{arquivo}] (movido para [{destino}]): {ex.Message}", ex);
        }

        private static string MoverPara(string arquivo, string subpasta)
        {
            var pasta = Path.Combine(Path.GetDirectoryName(arquivo), subpasta);
            Directory.CreateDirectory(pasta);
            var destino = Path.Combine(pasta, Path.GetFileName(arquivo));
            // Suffixes always start from the original name: if a.xml exists it tries a_1.xml, then
            // a_2.xml, until one is free.
            for (var i = 1; File.Exists(destino); i++)
                destino = Path.Combine(pasta, $"{Path.GetFileNameWithoutExtension(arquivo)}_{i}{Path.GetExtension(arquivo)}");
            File.Move(arquivo, destino);
            return destino;
        }

        private static KeyValuePair<string, object> Par(string campo, object valor) => new KeyValuePair<string, object>(campo, valor);

        /// <summary>
        /// Searches all descendants, not just direct children, and returns the first in document
        /// order; a null parent yields null.
        /// </summary>
        private static XElement Elemento(XElement pai, string nome) => pai?.Descendants().FirstOrDefault(e => e.Name.LocalName == nome);

        /// <summary>
        /// Turns a missing element into an exception that names the field, so required fields never
        /// come back null.
        /// </summary>
        private static string Texto(XElement pai, string nome) => Elemento(pai, nome)?.Value ?? throw new Exception($"Campo [{nome}] não encontrado");
    }
}
