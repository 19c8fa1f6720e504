// Substituto de Microsoft.VisualBasic.FileIO.TextFieldParser (Microsoft.VisualBasic, ausente do Mono do Debian): lê um
// arquivo de texto delimitado campo a campo, com os membros que o projeto usa. Um campo entre aspas pode conter o
// delimitador, quebras de linha e aspas dobradas ("").
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace Microsoft.VisualBasic.FileIO
{
    public class TextFieldParser : IDisposable
    {
        private readonly TextReader _leitor;
        private string[] _delimitadores = new string[0];

        public TextFieldParser(string path)
        {
            // como o original: UTF-8, ou a codificação que a marca do início do arquivo indicar
            _leitor = new StreamReader(path, Encoding.UTF8, true);
        }

        public bool HasFieldsEnclosedInQuotes { get; set; } = true;

        public bool EndOfData => _leitor.Peek() < 0;

        public void SetDelimiters(params string[] delimiters)
        {
            _delimitadores = delimiters ?? new string[0];
        }

        // Os campos da próxima linha; null no fim do arquivo.
        public string[] ReadFields()
        {
            var linha = _leitor.ReadLine();
            if (linha == null)
                return null;
            var campos = new List<string>();
            var campo = new StringBuilder();
            var i = 0;
            while (true)
            {
                if (HasFieldsEnclosedInQuotes && campo.Length == 0 && i < linha.Length && linha[i] == '"')
                {
                    i++;
                    while (true)
                    {
                        if (i >= linha.Length)
                        {
                            var seguinte = _leitor.ReadLine();
                            if (seguinte == null)
                                throw new InvalidDataException("Campo entre aspas sem fim.");
                            campo.Append('\n');
                            linha = seguinte;
                            i = 0;
                            continue;
                        }
                        if (linha[i] == '"')
                        {
                            if (i + 1 < linha.Length && linha[i + 1] == '"')
                            {
                                campo.Append('"');
                                i += 2;
                                continue;
                            }
                            i++;
                            break;
                        }
                        campo.Append(linha[i++]);
                    }
                }
                var delimitador = i >= linha.Length ? null : _delimitadores.FirstOrDefault(d => d.Length > 0 && string.CompareOrdinal(linha, i, d, 0, d.Length) == 0);
                if (i >= linha.Length || delimitador != null)
                {
                    campos.Add(campo.ToString());
                    campo.Clear();
                    if (delimitador == null)
                        return campos.ToArray();
                    i += delimitador.Length;
                    continue;
                }
                campo.Append(linha[i++]);
            }
        }

        public void Close()
        {
            _leitor.Dispose();
        }

        public void Dispose()
        {
            Close();
        }
    }
}
