/*
 * An extension for CPF and CNPJ strings that keeps only the characters char.IsDigit accepts; null
 * stays null.
 */
using System.Linq;

namespace TaxOne.DI.Dimob
{
    public static class ExtenssoesDaDimob
    {
        // "12.345.678/0001-90" -> "12345678000190"
        public static string RemoverCaracteresDoCpfCnpj(this string cpfCnpj)
        {
            return cpfCnpj == null ? null : new string(cpfCnpj.Where(char.IsDigit).ToArray());
        }
    }
}
