/*
 * Opens the .xlsx as a zip and parses its XML parts directly: shared strings first, then the
 * workbook and its relationships, which map each sheet's r:id to a worksheet part. Each worksheet
 * then becomes its own DataTable, in workbook order. Cells are placed by the column letters of
 * their reference, so gaps in a row keep values aligned. Styles are not read, so a date cell
 * arrives as its serial number, not as a DateTime.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Xml.Linq;

namespace TaxOne.DI.Excel
{
    // Lê uma pasta de trabalho .xlsx: um DataTable por planilha (TableName = nome da planilha), a primeira linha dando nome às colunas.
    public class ImportadorDeExcel
    {
        private static readonly XNamespace Ns = "http://schemas.openxmlformats.org/spreadsheetml/2006/main";
        private static readonly XNamespace NsRel = "http://schemas.openxmlformats.org/officeDocument/2006/relationships";
        private static readonly XNamespace NsPkg = "http://schemas.openxmlformats.org/package/2006/relationships";

        // pTiparValores: células numéricas vêm como números (colunas object); senão toda coluna é texto.
        public List<DataTable> LeituraDeArquivoExcel(string pCaminhoDoArquivo, bool pTiparValores = true)
        {
            if (!File.Exists(pCaminhoDoArquivo))
                throw new FileNotFoundException($"Arquivo [{pCaminhoDoArquivo}] não encontrado.", pCaminhoDoArquivo);

            var tabelas = new List<DataTable>();
            using (var zip = ZipFile.OpenRead(pCaminhoDoArquivo))
            {
                var textos = LerTextosCompartilhados(zip);
                var workbook = LerXml(zip, "xl/workbook.xml");
                // The ?. chain yields null when the relationships part is missing, which the check
                // below turns into InvalidDataException. ToDictionary throws if two relationships
                // share an Id.
                var relacoes = LerXml(zip, "xl/_rels/workbook.xml.rels")?.Root.Elements(NsPkg + "Relationship")
                    .ToDictionary(r => (string)r.Attribute("Id"), r => (string)r.Attribute("Target"));
                if (workbook == null || relacoes == null)
                    throw new InvalidDataException($"O arquivo [{pCaminhoDoArquivo}] não é uma planilha do Excel (.xlsx).");

                foreach (var aba in workbook.Root.Element(Ns + "sheets").Elements(Ns + "sheet"))
                {
                    // Targets may be relative or absolute: worksheets/sheet1.xml and
                    // /xl/worksheets/sheet1.xml both end up as xl/worksheets/sheet1.xml.
                    var alvo = relacoes[(string)aba.Attribute(NsRel + "id")].TrimStart('/');
                    var caminho = alvo.StartsWith("xl/") ? alvo : "xl/" + alvo;
                    tabelas.Add(LerAba(LerXml(zip, caminho), (string)aba.Attribute("name"), textos, pTiparValores));
                }
            }
            return tabelas;
        }

        private static DataTable LerAba(XDocument pAba, string pNome, List<string> pTextos, bool pTiparValores)
        {
            var tabela = new DataTable(pNome);
            // Each row becomes a dictionary from zero-based column to value; a row with no cells
            // gives an empty dictionary.
            var linhas = pAba.Root.Element(Ns + "sheetData")?.Elements(Ns + "row")
                .Select(r => r.Elements(Ns + "c").ToDictionary(c => Coluna((string)c.Attribute("r")), c => Valor(c, pTextos, pTiparValores)))
                .ToList() ?? new List<Dictionary<int, object>>();
            if (!linhas.Any())
                return tabela;

            var cabecalho = linhas[0];
            // Only columns that have a cell in the first row exist, ordered left to right; data in
            // any other column is dropped.
            var colunas = cabecalho.Keys.OrderBy(k => k).ToList();
            foreach (var indice in colunas)
            {
                var nome = Convert.ToString(cabecalho[indice], CultureInfo.InvariantCulture);
                // An empty or repeated header becomes Coluna plus the one-based position; a blank
                // header in column C, for example, gives Coluna3.
                if (string.IsNullOrEmpty(nome) || tabela.Columns.Contains(nome))
                    nome = "Coluna" + (indice + 1);
                tabela.Columns.Add(nome, pTiparValores ? typeof(object) : typeof(string));
            }

            foreach (var linha in linhas.Skip(1))
            {
                // A row whose values are all null or empty text, or that has no cells at all, is
                // skipped.
                if (linha.Values.All(v => v == null || v as string == string.Empty))
                    continue;
                var registro = tabela.NewRow();
                // Position i follows the header's column order, and a missing or null cell becomes
                // DBNull.
                for (var i = 0; i < colunas.Count; i++)
                    registro[i] = linha.TryGetValue(colunas[i], out var valor) && valor != null
                        ? (pTiparValores ? valor : Convert.ToString(valor, CultureInfo.InvariantCulture)) : (object)DBNull.Value;
                tabela.Rows.Add(registro);
            }
            return tabela;
        }

        private static object Valor(XElement pCelula, List<string> pTextos, bool pTiparValores)
        {
            // The t attribute selects the decoding. s indexes the shared strings, inlineStr joins
            // its text runs, and b becomes true only for 1 when typing. str and e return the text.
            // Any other type, including none, is parsed as an invariant double when typing and
            // otherwise returned as written.
            var tipo = (string)pCelula.Attribute("t");
            var valor = (string)pCelula.Element(Ns + "v");
            switch (tipo)
            {
                case "s":
                    return pTextos[int.Parse(valor, CultureInfo.InvariantCulture)];
                case "inlineStr":
                    return string.Concat(pCelula.Element(Ns + "is")?.Descendants(Ns + "t").Select(t => t.Value) ?? new string[0]);
                case "b":
                    return pTiparValores ? (object)(valor == "1") : valor;
                case "str":
                case "e":
                    return valor;
                default:
                    if (pTiparValores && double.TryParse(valor, NumberStyles.Float, CultureInfo.InvariantCulture, out var numero))
                        return numero;
                    return valor;
            }
        }

        // "BC12" -> 54 (zero-based column)
        private static int Coluna(string pReferencia)
        {
            // Reading stops at the first digit and letters are case-insensitive, so A1 and a1 both
            // give 1 - 1 = 0.
            var coluna = 0;
            foreach (var c in pReferencia.TakeWhile(char.IsLetter))
                coluna = coluna * 26 + (char.ToUpperInvariant(c) - 'A' + 1);
            return coluna - 1;
        }

        private static List<string> LerTextosCompartilhados(ZipArchive pZip)
        {
            // A workbook without shared strings yields an empty list. Each si entry keeps its
            // position, which is the number that s cells hold, and its rich-text runs are joined.
            var xml = LerXml(pZip, "xl/sharedStrings.xml");
            if (xml == null)
                return new List<string>();
            return xml.Root.Elements(Ns + "si").Select(si => string.Concat(si.Descendants(Ns + "t").Select(t => t.Value))).ToList();
        }

        private static XDocument LerXml(ZipArchive pZip, string pCaminho)
        {
            // A missing part gives null instead of throwing, which lets callers test for it.
            var entrada = pZip.GetEntry(pCaminho);
            if (entrada == null)
                return null;
            using (var stream = entrada.Open())
                return XDocument.Load(stream);
        }
    }
}
