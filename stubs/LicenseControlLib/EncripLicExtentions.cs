// Part of the LicenseControlLib stand-in: AES (CBC, PKCS7) of the licence-check markers, Base64 text.
using System;
using System.Globalization;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace LicenseControlLib
{
    /// <summary>
    /// Key and IV are the UTF-8 bytes of the given strings, cut or zero-padded to 16 bytes, so this
    /// is AES-128 and a 20-byte key loses its last 4 bytes. Dates pass as yyyy-MM-dd invariant
    /// text.
    /// </summary>
    public static class EncripLicExtentions
    {
        private const string FORMATO_DA_DATA = "yyyy-MM-dd";

        public static string EncryptDtLc(DateTime data, string chave, string vetor)
        {
            return EncryptTexto(data.ToString(FORMATO_DA_DATA, CultureInfo.InvariantCulture), chave, vetor);
        }

        public static DateTime DecrypDtLc(string dataEncriptada, string chave, string vetor)
        {
            return DateTime.ParseExact(DecryptTexto(dataEncriptada, chave, vetor), FORMATO_DA_DATA, CultureInfo.InvariantCulture);
        }

        public static string EncryptTexto(string texto, string chave, string vetor)
        {
            using (var aes = CriarAes(chave, vetor))
            using (var encryptor = aes.CreateEncryptor())
            {
                var bytes = Encoding.UTF8.GetBytes(texto ?? string.Empty);
                return Convert.ToBase64String(encryptor.TransformFinalBlock(bytes, 0, bytes.Length));
            }
        }

        public static string DecryptTexto(string textoEncriptado, string chave, string vetor)
        {
            using (var aes = CriarAes(chave, vetor))
            using (var decryptor = aes.CreateDecryptor())
            {
                var bytes = Convert.FromBase64String(textoEncriptado);
                return Encoding.UTF8.GetString(decryptor.TransformFinalBlock(bytes, 0, bytes.Length));
            }
        }

        private static Aes CriarAes(string chave, string vetor)
        {
            var aes = Aes.Create();
            aes.Mode = CipherMode.CBC;
            aes.Padding = PaddingMode.PKCS7;
            aes.Key = Ajustar(chave, 16);
            aes.IV = Ajustar(vetor, 16);
            return aes;
        }

        private static byte[] Ajustar(string valor, int tamanho)
        {
            var bytes = new byte[tamanho];
            var origem = Encoding.UTF8.GetBytes(valor ?? string.Empty);
            Array.Copy(origem, bytes, Math.Min(origem.Length, tamanho));
            return bytes;
        }
    }
}
