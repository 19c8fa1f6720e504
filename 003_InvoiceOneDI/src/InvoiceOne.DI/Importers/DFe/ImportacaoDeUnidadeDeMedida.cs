/*
 * Static helpers for UnitMeasureBySupplier rows kept per company. They copy selected rows to each
 * chosen Entidade, delete the rows that match per company, and load all rows for a set of
 * entities. ObterItensParaReplicar only builds objects marked as new and saves nothing, so the
 * caller must persist them. RemoverItensSelecionadosPorEmpresa saves its deletions itself through
 * DBInvOne.Save.
 */
using Nampula.DI;
using System.Collections.Generic;
using TaxOne.DI.Entidades;

namespace InvoiceOne.DI.Importers.DFe
{
    public class ImportacaoDeUnidadeDeMedida
    {
        /// <summary>
        /// Builds the cross product of lines and entities, so 2 lines and 3 entities give 6 new
        /// objects. Each copy differs from its source only in CompanyId. If either list is empty,
        /// the result is an empty list.
        /// </summary>
        public static List<UnitMeasureBySupplier> ObterItensParaReplicar(List<Entidade> entidadesSelecionadas, List<UnitMeasureBySupplier> linhasSelecionadas)
        {
            var unidadeDeMedidaIncluir = new List<UnitMeasureBySupplier>();

            foreach (var itensSelecionados in linhasSelecionadas)
            {
                foreach (var filial in entidadesSelecionadas)
                {
                    var unidade = DBInvOne.CreateObject<UnitMeasureBySupplier>();

                    unidade.CardCode = itensSelecionados.CardCode;
                    unidade.CardName = itensSelecionados.CardName;
                    unidade.VendorCatalog = itensSelecionados.VendorCatalog;
                    unidade.Quantity = itensSelecionados.Quantity;
                    unidade.ItemCode = itensSelecionados.ItemCode;
                    unidade.ItemName = itensSelecionados.ItemName;
                    unidade.UnitItem = itensSelecionados.UnitItem;
                    unidade.UnitSupplier = itensSelecionados.UnitSupplier;
                    unidade.UomEntry = itensSelecionados.UomEntry;
                    unidade.XMLTaxedQuantity = itensSelecionados.XMLTaxedQuantity;
                    unidade.VendorCatalogQuantity = itensSelecionados.VendorCatalogQuantity;
                    unidade.CompanyId = filial.ID;
                    // Marks the copy as new so that a later save inserts it; nothing in this
                    // method writes to the database.
                    unidade.StateRecord = eState.eStateNew;

                    unidadeDeMedidaIncluir.Add(unidade);
                }
            }

            return unidadeDeMedidaIncluir;
        }

        public static void RemoverItensSelecionadosPorEmpresa(
            List<UnitMeasureBySupplier> linhasSelecionadas,
            List<Entidade> entidadesSelecionadas)
        {
            var unidadeDeMedidaRemover = new List<UnitMeasureBySupplier>();

            foreach (var itensSelecionados in linhasSelecionadas)
            {
                foreach (var entidadeSelecionada in entidadesSelecionadas)
                {
                    // A fresh instance is created only to run the lookup by card, item, company,
                    // vendor catalog and supplier unit.
                    var unidadeDeMedida = DBInvOne.CreateObject<UnitMeasureBySupplier>();
                    var itensARemover = unidadeDeMedida.ObterItensPorEmpresa(itensSelecionados.CardCode, itensSelecionados.ItemCode, entidadeSelecionada.ID, itensSelecionados.VendorCatalog, itensSelecionados.UnitSupplier);
                    foreach (var item in itensARemover)
                    {
                        item.StateRecord = eState.eStateDeleted;
                        unidadeDeMedidaRemover.Add(item);
                    }
                }
            }

            // Every match from every line and entity pair goes into this single save; if nothing
            // matched, an empty list is passed.
            DBInvOne.Save(unidadeDeMedidaRemover);
        }

        public static List<UnitMeasureBySupplier> ObterItensPorEntidades(List<Entidade> entidadesSelecionadas)
        {
            var unidadeDeMedida = new List<UnitMeasureBySupplier>();

            foreach (var entidade in entidadesSelecionadas)
            {
                // Runs one query per entity, filtered on CompanyId, and appends the results in
                // entity order; an entity listed twice yields its rows twice.
                var itens = DBInvOne.GetAll<UnitMeasureBySupplier>(new KeyValuePair<string, object>(UnitMeasureBySupplier.FieldsName.CompanyId, entidade.ID));
                unidadeDeMedida.AddRange(itens);
            }

            return unidadeDeMedida;
        }
    }
}
