/*
 * Writes an .xlsx by hand. AdicionarInformacoes turns records into rows of values and queues them
 * as a sheet. Exportar then writes one worksheet part per queued sheet into a new zip, plus the
 * content types, package relationships, workbook and workbook relationships that list them. Cells
 * are written inline with no shared strings or styles. Queued sheets are kept after Exportar, so a
 * second call writes them again along with any added since.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Security;
using System.Text;
using Nampula.DI;

namespace TaxOne.DI.Excel
{
    // Grava listas de registros como planilhas de uma pasta de trabalho .xlsx; as colunas são nome do campo -> cabeçalho.
    public class ExportadorParaExcel
    {
        /// <summary>
        /// One tuple per sheet, in call order: the raw name, the header texts, and the rows already
        /// reduced to values in column order.
        /// </summary>
        private readonly List<Tuple<string, List<string>, List<object[]>>> m_Abas = new List<Tuple<string, List<string>, List<object[]>>>();

        /// <summary>
        /// Keys and Values of the same Dictionary enumerate in matching order, so each header sits
        /// above its field. A null pLinhas gives a sheet with only the header row. Values are read
        /// now, so later changes to the records do not reach the file.
        /// </summary>
        public void AdicionarInformacoes<T>(IEnumerable<T> pLinhas, Dictionary<string, string> pColunas, string pNomeDaAba)
        {
            var campos = pColunas.Keys.ToList();
            var linhas = (pLinhas ?? Enumerable.Empty<T>()).Select(l => campos.Select(c => ObterValor(l, c)).ToArray()).ToList();
            m_Abas.Add(Tuple.Create(pNomeDaAba, pColunas.Values.ToList(), linhas));
        }

        public void Exportar(string pCaminhoDoArquivo, bool pAbrirArquivo = true)
        {
            // ZipArchiveMode.Create throws when the file already exists, so any old file is
            // removed first.
            if (File.Exists(pCaminhoDoArquivo))
                File.Delete(pCaminhoDoArquivo);

            using (var zip = ZipFile.Open(pCaminhoDoArquivo, ZipArchiveMode.Create))
            {
                var abas = new StringBuilder();
                var relacoes = new StringBuilder();
                var tipos = new StringBuilder();
                // Numbering starts at 1 so that sheetId, rId and the part name agree; sheet 2, for
                // example, is rId2 pointing at worksheets/sheet2.xml.
                for (var i = 1; i <= m_Abas.Count; i++)
                {
                    abas.Append($"<sheet name=\"{Xml(NomeDaAba(m_Abas[i - 1].Item1, i))}\" sheetId=\"{i}\" r:id=\"rId{i}\"/>");
                    relacoes.Append($"<Relationship Id=\"rId{i}\" Type=\"http://schemas.openxmlformats.org/officeDocument/2006/relationships/worksheet\" Target=\"worksheets/sheet{i}.xml\"/>");
                    tipos.Append($"<Override PartName=\"/xl/worksheets/sheet{i}.xml\" ContentType=\"application/vnd.openxmlformats-officedocument.spreadsheetml.worksheet+xml\"/>");
                    // A zip in Create mode allows one open entry at a time, and Gravar closes each
                    // entry before the next. The package parts come after the loop because they
                    // need the complete lists built here.
                    Gravar(zip, $"xl/worksheets/sheet{i}.xml", Aba(m_Abas[i - 1].Item2, m_Abas[i - 1].Item3));
                }

                Gravar(zip, "[Content_Types].xml", "<Types xmlns=\"http://schemas.openxmlformats.org/package/2006/content-types\">" +
                    "<Default Extension=\"rels\" ContentType=\"application/vnd.openxmlformats-package.relationships+xml\"/>" +
                    "<Default Extension=\"xml\" ContentType=\"application/xml\"/>" +
                    "<Override PartName=\"/xl/workbook.xml\" ContentType=\"application/vnd.openxmlformats-officedocument.spreadsheetml.sheet.main+xml\"/>" +
                    tipos + "</Types>");
                Gravar(zip, "_rels/.rels", "<Relationships xmlns=\"http://schemas.openxmlformats.org/package/2006/relationships\">" +
                    "<Relationship Id=\"rId1\" Type=\"http://schemas.openxmlformats.org/officeDocument/2006/relationships/officeDocument\" Target=\"xl/workbook.xml\"/></Relationships>");
                Gravar(zip, "xl/workbook.xml", "<workbook xmlns=\"http://schemas.openxmlformats.org/spreadsheetml/2006/main\" " +
                    "xmlns:r=\"http://schemas.openxmlformats.org/officeDocument/2006/relationships\"><sheets>" + abas + "</sheets></workbook>");
                Gravar(zip, "xl/_rels/workbook.xml.rels", "<Relationships xmlns=\"http://schemas.openxmlformats.org/package/2006/relationships\">" + relacoes + "</Relationships>");
            }

            if (pAbrirArquivo)
            {
                try
                {
                    Process.Start(pCaminhoDoArquivo);
                }
                catch (Exception)
                {
                    // aqui não há programa para abrir planilhas: o arquivo fica gravado
                }
            }
        }

        /// <summary>
        /// A TableAdapter row is read by column name from Collumns; any other object by the public
        /// property of that name, through reflection. A missing property or a null row gives null,
        /// which Linha leaves as an empty cell.
        /// </summary>
        private static object ObterValor(object pLinha, string pCampo)
        {
            if (pLinha is TableAdapter tabela)
                return tabela.Collumns[pCampo]?.Value;
            return pLinha?.GetType().GetProperty(pCampo)?.GetValue(pLinha);
        }

        private static string Aba(List<string> pCabecalho, List<object[]> pLinhas)
        {
            var xml = new StringBuilder("<worksheet xmlns=\"http://schemas.openxmlformats.org/spreadsheetml/2006/main\"><sheetData>");
            // The header is row 1 and record i is row i + 2, so the first record lands on row 2.
            xml.Append(Linha(1, pCabecalho.Cast<object>().ToArray()));
            for (var i = 0; i < pLinhas.Count; i++)
                xml.Append(Linha(i + 2, pLinhas[i]));
            return xml.Append("</sheetData></worksheet>").ToString();
        }

        private static string Linha(int pNumero, object[] pValores)
        {
            var xml = new StringBuilder($"<row r=\"{pNumero}\">");
            for (var i = 0; i < pValores.Length; i++)
            {
                var referencia = NomeDaColuna(i) + pNumero;
                var valor = pValores[i];
                // Null and DBNull produce no cell at all. Later cells still land in the right
                // column because each carries its own reference, such as C5.
                if (valor == null || valor is DBNull)
                    continue;
                // Booleans become t="b" with 1 or 0, and numbers use the invariant culture, so the
                // decimal separator is a dot. DateTime is written as dd/MM/yyyy text, not as a
                // date serial. Anything else becomes escaped text with its spaces preserved.
                if (valor is bool b)
                    xml.Append($"<c r=\"{referencia}\" t=\"b\"><v>{(b ? 1 : 0)}</v></c>");
                else if (valor is int || valor is long || valor is short || valor is decimal || valor is double || valor is float)
                    xml.Append($"<c r=\"{referencia}\"><v>{Convert.ToString(valor, CultureInfo.InvariantCulture)}</v></c>");
                else if (valor is DateTime data)
                    xml.Append($"<c r=\"{referencia}\" t=\"inlineStr\"><is><t>{data:dd/MM/yyyy}</t></is></c>");
                else
                    xml.Append($"<c r=\"{referencia}\" t=\"inlineStr\"><is><t xml:space=\"preserve\">{Xml(Convert.ToString(valor, CultureInfo.InvariantCulture))}</t></is></c>");
            }
            return xml.Append("</row>").ToString();
        }

        /// <summary>
        /// Bijective base 26 over a zero-based index: 0 gives A and 25 gives Z. Index 27 starts at
        /// i = 28, appends B for 27 % 26 = 1, then i = 1 gives A, so the result is AB.
        /// </summary>
        private static string NomeDaColuna(int pIndice)
        {
            var nome = string.Empty;
            for (var i = pIndice + 1; i > 0; i = (i - 1) / 26)
                nome = (char)('A' + (i - 1) % 26) + nome;
            return nome;
        }

        private static string NomeDaAba(string pNome, int pIndice)
        {
            // Removes the characters Excel refuses in sheet names and cuts the name to 31
            // characters. A name left empty becomes Planilha plus the sheet number, such as
            // Planilha3.
            var nome = new string((pNome ?? string.Empty).Where(c => "[]:*?/\\".IndexOf(c) < 0).ToArray());
            return string.IsNullOrEmpty(nome) ? "Planilha" + pIndice : (nome.Length > 31 ? nome.Substring(0, 31) : nome);
        }

        private static string Xml(string pTexto) => SecurityElement.Escape(pTexto ?? string.Empty);

        private static void Gravar(ZipArchive pZip, string pCaminho, string pConteudo)
        {
            // UTF8Encoding(false) writes no byte order mark, so each part starts directly with the
            // declaration that names UTF-8.
            using (var escritor = new StreamWriter(pZip.CreateEntry(pCaminho).Open(), new UTF8Encoding(false)))
            {
                escritor.Write("<?xml version=\"1.0\" encoding=\"UTF-8\" standalone=\"yes\"?>");
                escritor.Write(pConteudo);
            }
        }
    }
}
