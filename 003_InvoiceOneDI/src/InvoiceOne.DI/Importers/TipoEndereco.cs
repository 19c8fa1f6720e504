/*
 * Lists the two address types, delivery and billing, and maps each to its Portuguese name. TipoEnd
 * is a single static value shared by every caller.
 */
using System.Collections.Generic;

namespace InvoiceOne.DI.Importers
{
    public static class TipoEndereco
    {
        public static TipoEnderecoEnum TipoEnd { get; set; }

        public static List<TipoEnderecoEnum> ObterTipoEndereco()
        {
            return new List<TipoEnderecoEnum>() {TipoEnderecoEnum.Entrega, TipoEnderecoEnum.Cobranca};
        }

        public static string ObterNome(this TipoEnderecoEnum tEnum)
        {
            switch (tEnum)
            {
                case TipoEnderecoEnum.Entrega:
                    return "Entrega";
                case TipoEnderecoEnum.Cobranca:
                    return "Cobrança";
                // Any value other than the two listed falls back to "Entrega".
                default:
                    return "Entrega";
            }
        }
    }
}
