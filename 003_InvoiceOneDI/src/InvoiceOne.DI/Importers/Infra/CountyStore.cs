using Nampula.DI;
using Nampula.DI.B1.Counties;
using System.Linq;

namespace InvoiceOne.DI.Importers.Infra
{
    /// <summary>
    /// Responsável por retornar Dados do Município no banco.
    /// </summary>
    internal class CountyStore
    {
        /// <summary>Realiza busca pelo código IBGE</summary>
        /// <param name="companyDb">Empresa que a transação será realizada.</param>
        /// <param name="business">Destinatário com código IBGE e município.</param>
        public County GetByIbgeCode(string companyDb, InvoiceOne.DI.Processes.Receiver business)
        {
            if (business.County == null && business.IbgeCode == null)
                return null;

            var county = new County(companyDb);
            var query = new TableQuery(county, false);
            if (business.IbgeCode != null)
                query.Where.Add(new QueryParam(county.Collumns[County.FieldsName.IbgeCode], business.IbgeCode));
            if (business.County != null)
                query.Where.Add(new QueryParam(county.Collumns[County.FieldsName.Name], business.County));
            county = county.FillCollection<County>(query, null).FirstOrDefault();
            return county;
        }
    }
}
