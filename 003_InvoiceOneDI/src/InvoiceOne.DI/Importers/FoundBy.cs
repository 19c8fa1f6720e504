/*
 * Defines the lookup table that records how an imported article was matched to an item, keyed by
 * FoundByEnum. The constructor binds the "FoundBy" table name and subscribes a handler to the
 * before-load event. That handler assigns eight seed rows: not found, barcode, partner catalog
 * number, manufacturer catalog number, item code, items by access key, item name and taxable
 * barcode.
 */
using System.Collections.Generic;
using Nampula.DI;
using TaxOne.DI.Nfse;

namespace InvoiceOne.DI.Importers
{
    /// <summary>
    /// Tabela de como foi encontrado o artigo
    /// </summary>
    public class FoundBy : TableAdapterDomain<FoundByEnum>
    {
        public struct Definition
        {
            public static readonly string TableName = "FoundBy";
        }

        public FoundBy()
            : base(Definition.TableName)
        {
            OnBeforeLoadValues += FoundBy_OnBeforeLoadValues;
        }

        /// <summary>
        /// Each seed row pairs one FoundByEnum value with its Portuguese label. A value with no row
        /// in this list does not appear among the seeded values.
        /// </summary>
        void FoundBy_OnBeforeLoadValues(object sender, TableAdapterEventArgs e)
        {
            InicialValues = new List<TableAdapter>
                                    {
                                        new FoundBy {ID=FoundByEnum.None, Description = "Não Encontrado"},
                                        new FoundBy {ID=FoundByEnum.ByCodeBar, Description = "Código de Barras"},
                                        new FoundBy {ID=FoundByEnum.ByPartnerCatalog, Description = "N° do Catalogo do Parceiro"},
                                        new FoundBy {ID=FoundByEnum.BySuppCatNum, Description = "N° do Catalogo do Fabricante"},
                                        new FoundBy {ID=FoundByEnum.ByItemCode, Description = "Código do Item"},
                                        new FoundBy {ID=FoundByEnum.ByItensChaveAcesso, Description = "Itens por Chave de Acesso"},
                                        new FoundBy {ID=FoundByEnum.ByItemName, Description = "Descrição do Item"},
                                        new FoundBy {ID=FoundByEnum.ByCodeBarTrib, Description = "Código de Barras Tributável"}
                                    };
        }

    }

}
