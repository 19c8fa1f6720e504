/*
 * Looks up the tax category ids for one tax type and one company. It builds a query on the tax
 * category entity with two filters and returns the CategoriaImpostoId of each matching row.
 */
using System.Collections.Generic;
using System.Linq;
using TaxOne.DI.Impostos;
using TaxOne.DI.Entidades;
using TaxOne.DI;
using Nampula.DI;
using TaxOne.Tipos;
using System.Data;

namespace InvoiceOne.DI.Processes
{
    public class NfTaxCategoryService
    {
        public static List<int> GetNotaFiscalCategoryId(TipoImpostoEnum pTaxType, int companyId)
        {
            EntidadeCategoriaImposto objCategoriaImposto = DBTaxOne.CreateObject<EntidadeCategoriaImposto>();

            TableQuery query = new TableQuery(objCategoriaImposto, false);

            // The enum is turned into an int with To<int>() so it can match the TipoImpostoId
            // column value.
            query.Where.Add(new QueryParam(objCategoriaImposto.Collumns[EntidadeCategoriaImposto.FieldsName.TipoImpostoId], pTaxType.To<int>()));
            query.Where.Add(new QueryParam(objCategoriaImposto.Collumns[EntidadeCategoriaImposto.FieldsName.EntidadeId], companyId));

            return objCategoriaImposto.FillCollection<EntidadeCategoriaImposto>(query, null).Select(x => x.CategoriaImpostoId).ToList();
        }
    }
}
