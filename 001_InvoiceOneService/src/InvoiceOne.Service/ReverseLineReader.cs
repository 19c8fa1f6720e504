/*
 * Yields the lines of a text file from last to first, reading fixed-size blocks backwards from the
 * end so that only the tail is read when the caller stops early. GetEnumerator keeps a byte buffer
 * that holds the unfinished start of a line and puts each earlier block in front of it. It then
 * yields every complete line found after a newline and keeps the bytes before the first newline
 * for the next block, while Decodificar turns each byte range into text. Each enumeration opens
 * its own stream, which stays open until the enumeration ends or is disposed.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace InvoiceOne.Service
{
    /// <summary>
    /// Linhas de um arquivo texto da última para a primeira, lidas em blocos a partir do fim (o final de um log grande).
    /// O arquivo é aberto compartilhado, assim um serviço pode continuar escrevendo nele.
    /// </summary>
    public class ReverseLineReader : IEnumerable<string>
    {
        private const int TamanhoDoBloco = 64 * 1024;
        private readonly string _caminho;
        private readonly Encoding _encoding;

        public ReverseLineReader(string caminho, Encoding encoding)
        {
            _caminho = caminho;
            _encoding = encoding;
        }

        public IEnumerator<string> GetEnumerator()
        {
            using (var stream = new FileStream(_caminho, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete))
            {
                // The length is read once, so data appended after enumeration starts is not seen.
                var posicao = stream.Length;
                var resto = new List<byte>();
                var primeiraLinha = true;
                while (posicao > 0)
                {
                    var tamanho = (int)System.Math.Min(TamanhoDoBloco, posicao);
                    posicao -= tamanho;
                    var bloco = new byte[tamanho];
                    stream.Position = posicao;
                    var lidos = 0;
                    while (lidos < tamanho)
                    {
                        var lidosAgora = stream.Read(bloco, lidos, tamanho - lidos);
                        // If the file got shorter while being read, Read returns 0 and the
                        // enumeration stops without yielding the buffered partial line.
                        if (lidosAgora == 0)
                        {
                            yield break;
                        }

                        lidos += lidosAgora;
                    }

                    // The new block goes in front of the leftover, so resto always holds one
                    // contiguous range of the file.
                    resto.InsertRange(0, bloco);
                    var fim = resto.Count;
                    for (var i = resto.Count - 1; i >= 0; i--)
                    {
                        if (resto[i] != (byte)'\n')
                        {
                            continue;
                        }

                        var linha = Decodificar(resto, i + 1, fim);
                        fim = i;
                        // Only the first line seen is dropped, and only when it is empty. For
                        // example, "a\nb\n" gives an empty range after the last newline (skipped),
                        // then "b", and "a" is left for the end.
                        if (primeiraLinha && linha.Length == 0)
                        {
                            primeiraLinha = false;
                            continue;
                        }

                        primeiraLinha = false;
                        yield return linha;
                    }

                    // Everything after the first newline has been yielded; the bytes before it
                    // belong to a line that starts in an earlier block.
                    resto.RemoveRange(fim, resto.Count - fim);
                }

                // The remaining bytes are the file's first line, which has no newline before it.
                if (resto.Count > 0)
                {
                    yield return Decodificar(resto, 0, resto.Count);
                }
            }
        }

        private string Decodificar(List<byte> bytes, int inicio, int fim)
        {
            // Trailing '\r' is removed so CRLF files give the same lines as LF files, and a
            // leading U+FEFF is removed from the decoded text.
            var texto = _encoding.GetString(bytes.GetRange(inicio, fim - inicio).ToArray());
            return texto.TrimEnd('\r').TrimStart('\uFEFF');
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
