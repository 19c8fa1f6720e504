/*
 * Hashes each content with SHA-1 and treats the contents as equal when the 20-byte digests match
 * element by element through SequenceEqual. Strings are hashed as their UTF-8 bytes.
 */
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace TaxOne.Dominio.Arquivos
{
    // SHA-1 de textos (UTF-8) e comparação de dois conteúdos pelos seus hashes.
    public static class HashServiceComparer
    {
        public static byte[] GetHashSha1(string conteudo)
        {
            using (var sha1 = SHA1.Create())
            {
                // A null string is hashed like an empty one, so null and an empty string compare
                // as equal.
                return sha1.ComputeHash(Encoding.UTF8.GetBytes(conteudo ?? string.Empty));
            }
        }

        public static bool CompareHashBetweenContent(string conteudo, string outroConteudo)
        {
            return GetHashSha1(conteudo).SequenceEqual(GetHashSha1(outroConteudo));
        }

        public static bool CompareHashBetweenContent(byte[] conteudo, byte[] outroConteudo)
        {
            using (var sha1 = SHA1.Create())
            {
                // One SHA1 instance serves both ComputeHash calls, and a null array is treated as
                // empty, as with strings.
                return sha1.ComputeHash(conteudo ?? new byte[0]).SequenceEqual(sha1.ComputeHash(outroConteudo ?? new byte[0]));
            }
        }
    }
}
