/*
 * Builds NF-e access keys: a random eight-digit cNF, the 43-digit concatenation of the key fields,
 * and a trailing modulo-11 check digit.
 */
using System;
using System.Linq;
using System.Security.Cryptography;

namespace TaxOne.Nfe.Sefaz
{
    public interface IGeradorDeChaveDeAcesso
    {
        long GerarCodigoNumerico(long nNF);
        string GerarChave(int cUF, DateTime dhEmi, string cnpjOuCpf, int mod, int serie, long nNF, int tpEmis, long cNF);
        short CalcularDigitoVerificador(string chaveSemDigito);
    }

    // Chave de acesso da NF-e/NFC-e (44 dígitos): cUF(2) AAMM(4) CNPJ/CPF(14) mod(2) serie(3) nNF(9) tpEmis(1) cNF(8) cDV(1);
    // cDV é o dígito verificador módulo 11 (pesos 2..9 da direita; resto 0 ou 1 dá 0).
    public class GeradorDeChaveDeAcesso : IGeradorDeChaveDeAcesso
    {
        public long GerarCodigoNumerico(long nNF)
        {
            using (var gerador = RandomNumberGenerator.Create())
            {
                var bytes = new byte[4];
                while (true)
                {
                    gerador.GetBytes(bytes);
                    // Gives values from 1 to 99999999, formatted to eight digits. A candidate is
                    // drawn again if it equals nNF, has a single repeated digit (for example
                    // 11111111), or is one of the two sequences.
                    var codigo = (BitConverter.ToUInt32(bytes, 0) % 99999999) + 1;
                    var texto = codigo.ToString("D8");
                    // o código não pode repetir o número da nota nem ser uma sequência trivial
                    if (codigo != nNF && texto.Distinct().Count() > 1 && texto != "12345678" && texto != "87654321")
                        return codigo;
                }
            }
        }

        public string GerarChave(int cUF, DateTime dhEmi, string cnpjOuCpf, int mod, int serie, long nNF, int tpEmis, long cNF)
        {
            // Only the digits of the document are kept, left-padded to 14, so an 11-digit CPF gets
            // three leading zeros. More than 14 digits are not cut.
            var documento = new string((cnpjOuCpf ?? string.Empty).Where(char.IsDigit).ToArray()).PadLeft(14, '0');
            // D formats pad but never truncate, so every field must fit its width for the key to
            // have 43 digits.
            var chave = cUF.ToString("D2") + dhEmi.ToString("yyMM") + documento + mod.ToString("D2") + serie.ToString("D3") +
                        nNF.ToString("D9") + tpEmis.ToString("D1") + cNF.ToString("D8");
            return chave + CalcularDigitoVerificador(chave);
        }

        public short CalcularDigitoVerificador(string chaveSemDigito)
        {
            var soma = 0;
            var peso = 2;
            for (var i = chaveSemDigito.Length - 1; i >= 0; i--)
            {
                // Assumes the text holds only digits. Example: "1234" sums 4×2 + 3×3 + 2×4 + 1×5 =
                // 30, and 30 mod 11 = 8, so the check digit is 11 − 8 = 3.
                soma += (chaveSemDigito[i] - '0') * peso;
                peso = peso == 9 ? 2 : peso + 1;
            }

            var resto = soma % 11;
            return (short)(resto < 2 ? 0 : 11 - resto);
        }
    }
}
