/*
 * Supplies the ItemSource domain keyed by ItemSourceEnum, in the same pattern as the other domain
 * tables. The constructor hooks OnBeforeLoadValues, and the handler replaces InicialValues with
 * one entry per item origin, nine in all, each with a Portuguese description.
 */
using Nampula.DI;
using System.Collections.Generic;

namespace InvoiceOne.DI.Importers
{
    public class ItemSource : TableAdapterDomain<ItemSourceEnum>
    {
        public ItemSource() : base(Definition.TableName)
        {
            OnBeforeLoadValues += ItemSource_OnBeforeLoadValues;
        }

        /// <summary>
        /// The sender and event arguments are not used, and the list is built the same way on every
        /// call.
        /// </summary>
        private void ItemSource_OnBeforeLoadValues(object Sender, TableAdapterEventArgs e)
        {
            // The descriptions refer to other origins by code number (3 to 5, 6, 7) and to
            // import-content thresholds of 40% and 70%. Those numbers are plain text, and nothing
            // here ties them to the enum values, so changing the enum does not update this
            // wording.
            InicialValues = new List<TableAdapter>()
            {
                new ItemSource{ID = ItemSourceEnum.NacionalExceto3e5, Description = "Nacional, exceto as indicadas nos códigos 3 a 5"},
                new ItemSource{ID = ItemSourceEnum.ExtrangeiraExceto6, Description = "Estrangeira - Importação direta, exceto a indicada no código 6"},
                new ItemSource{ID = ItemSourceEnum.ExtrangeiraMercadoInternoExceto7, Description = "Estrangeira - Adquirida no mercado interno, exceto a indicada no código 7"},
                new ItemSource{ID = ItemSourceEnum.NacionalImportacaoSuperior40PorCento, Description = "Nacional, mercadoria ou bem com Conteúdo de Importação superior a 40% (quarenta por cento)"},
                new ItemSource{ID = ItemSourceEnum.NacionalProdutivosBasicos, Description = "Nacional, cuja produção tenha sido feita em conformidade com os processos produtivos básicos de que tratam as legislações citadas nos Ajustes"},
                new ItemSource{ID = ItemSourceEnum.NacionalImportacaoInferior40PorCento, Description = "Nacional, mercadoria ou bem com Conteúdo de Importação inferior ou igual a 40% (quarenta por cento)"},
                new ItemSource{ID = ItemSourceEnum.EstrangeiraImportacaoDireta, Description = "Estrangeira - Importação direta, sem similar nacional, constante em lista de Resolução CAMEX"},
                new ItemSource{ID = ItemSourceEnum.EstrangeiraAdquiridaMercadoInterno, Description = "Estrangeira - Adquirida no mercado interno, sem similar nacional, constante em lista de Resolução CAMEX e gás natural"},
                new ItemSource{ID = ItemSourceEnum.NacionalConteudoImportacaoSuperior70PorCento, Description = "Nacional, mercadoria ou bem com Conteúdo de Importação superior a 70% (setenta por cento)."},
            };
        }

        public struct Definition
        {
            public static readonly string TableName = "ItemSource";
        }
    }
}
