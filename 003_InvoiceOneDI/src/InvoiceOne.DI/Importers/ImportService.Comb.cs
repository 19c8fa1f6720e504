/*
 * Copies an imported item's first fuel entry onto an import line as user-field columns, one per
 * listed fuel field.
 */
using InvoiceOne.DI.Importers.Xmls;
using InvoiceOne.DI.Settings;
using Nampula.DI;
using Nampula.DI.B1.Documents;
using System.Linq;

namespace InvoiceOne.DI.Importers
{
    public partial class ImportService
    {
        private void SetInfComb(ImportLine linha, IXmlDet detProd, Companies.CompanySource company)
        {
            var infComb = detProd.Comb.FirstOrDefault();
            // Nothing is added when the item has no fuel entry or the company's fuel-tag setting
            // is off.
            if (infComb is null || !company.GerarTagsCombustivel)
                return;

            foreach (var campo in Consts.ListaCamposCombustivel)
            {
                // Each listed field name gets its own column, with its value read from that fuel
                // entry.
                var uf = ObterUserField(company.CompanyDb, linha.TableName, campo);
                uf.Value = ObterValorCampo(campo, infComb);
                linha.Collumns.Add(uf);
            }
        }
    }
}
