/*
 * Resolves a receiver's country by looking up a BACEN country row by BACEN code and/or country id,
 * then loading the company's Country record with that row's id. Null is returned whenever a step
 * finds nothing.
 */
using Nampula.DI;
using Nampula.DI.B1.Countries;
using System.Linq;
using TaxOne.DI;
using TaxOne.DI.Entidades;
using TaxOne.DI.Sbo;

namespace InvoiceOne.DI.Importers.Infra
{
    /// <summary>
    /// Responsável por retornar Dados do País no banco.
    /// </summary>
    internal class CountryStore
    {
        /// <summary>Realiza busca pelo código BACEN</summary>
        /// <param name="companyDb">Empresa que a transação será realizada.</param>
        /// <param name="business">Destinatário com código BACEN e país.</param>
        public Country GetByBacenCode(string companyDb, InvoiceOne.DI.Processes.Receiver business)
        {
            // Return early when neither key is given, so no lookup runs without any filter.
            if (business.CountryId == null && string.IsNullOrEmpty(business.BacenCode))
                return null;

            var bacenCountry = DBTaxOne.CreateObject<BacenCountry>();
            var query = new TableQuery(bacenCountry, false);
            // Each key that is present adds its own filter to the same query.
            if (business?.BacenCode != null)
                query.Where.Add(new QueryParam(bacenCountry.Collumns[BacenCountry.FieldsName.BacenCode], business.BacenCode));
            if (business?.CountryId != null)
                query.Where.Add(new QueryParam(bacenCountry.Collumns[BacenCountry.FieldsName.Id], business.CountryId));
            // Only the first matching row is used.
            bacenCountry = bacenCountry.FillCollection<BacenCountry>(query, null).FirstOrDefault();

            if (bacenCountry == null)
                return null;

            var country = new Country(companyDb) { Code = bacenCountry.Id };
            country.Code = bacenCountry.Id;
            // Null is returned when the company database has no country with that code.
            if (country.GetByKey())
                return country;

            return null;
        }
    }
}
