/*
 * Decides whether a relevance indicator setting applies to a document line by comparing each
 * filled criterion of the setting with the line's item code, CST parts, CFOP, usage, NCM and tax
 * code. Checks run in a fixed order and stop at the first mismatch. ObterEscalaItem wraps the
 * check, returning the setting on a match and null otherwise.
 */
using Nampula.DI.B1.Documents;
using TaxOne.Tipos;

namespace InvoiceOne.DI.Processes
{
    public class ServicoDoIndicadorDaEscalaRelevante
    {
        public Settings.SettingRelevanceIndicator ObterEscalaItem(Settings.SettingRelevanceIndicator escala, Line line, string ncm)
        {
            if (VerificarPreenchimentoEscala(escala, line, ncm))
                return escala;
            return null;
        }

        public bool VerificarPreenchimentoEscala(Settings.SettingRelevanceIndicator escala, Line line, string ncm)
        {
            // Empty criteria are skipped, so if every criterion of the setting is empty, validado
            // stays false and the setting matches no line.
            var validado = false;
            if (!string.IsNullOrEmpty(escala.ItemCode))
            {
                validado = escala.ItemCode == line.ItemCode;
                if (!validado)
                    return false;
            }
            if (!string.IsNullOrEmpty(escala.IndCst))
            {
                // IndCst is compared with the text after the dot in the line's CST code, while
                // ProductFont below uses the text before it.
                validado = escala.IndCst == line.CSTCode.AfterOrEmpty(".");
                if (!validado)
                    return false;
            }
            if (!string.IsNullOrEmpty(escala.CodigoCfop))
            {
                validado = escala.CodigoCfop == line.CFOPCode;
                if (!validado)
                    return false;
            }
            // A usage of zero or below means the setting has no usage filter.
            if (escala.Utilizacao > 0)
            {
                validado = escala.Utilizacao == line.Usage;
                if (!validado)
                    return false;
            }
            if (!string.IsNullOrEmpty(escala.NcmCode))
            {
                // Both NCM codes go through SomenteNumeros before comparing, so they are matched
                // on their number content rather than their raw text.
                validado = escala.NcmCode.SomenteNumeros() == ncm.SomenteNumeros();
                if (!validado)
                    return false;
            }
            if (!string.IsNullOrEmpty(escala.CodImposto))
            {
                validado = escala.CodImposto == line.TaxCode;
                if (!validado)
                    return false;
            }
            if (!string.IsNullOrEmpty(escala.ProductFont))
            {
                validado = escala.ProductFont == line.CSTCode.BeforeOrEmpty(".");
                if (!validado)
                    return false;
            }
            return validado;
        }
    }
}
