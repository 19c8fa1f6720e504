/*
 * Reads and saves the BACEN country list through the TaxOne database objects. ObterTodosPaises
 * builds a filtered query sorted by name and fills BacenCountry records from it.
 * AtualizarPaisesBACEN splits an edited list by record state and checks new and modified entries
 * with ValidarPaises. It then writes updates, removals and additions inside one TransManager
 * scope. ObterPaisesTableQuery returns a query over the company's Country table.
 */
using Nampula.DI;
using Nampula.DI.B1.Countries;
using Nampula.DI.SqlDialects;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using TaxOne.DI;
using TaxOne.DI.Entidades;

namespace InvoiceOne.DI.Settings
{
    public class PaisesBACENService
    {
        public TableQuery ObterPaisesTableQuery(string companyDB)
        {
            return new TableQuery(new Country(companyDB), false);
        }

        /// <summary>
        /// A non-empty search text adds two Like conditions joined by Or, matching it against Id or
        /// Name; null or empty text adds no filter. Results are sorted by Name in ascending order.
        /// </summary>
        public List<BacenCountry> ObterTodosPaises(string procurarPor = null)
        {
            var baCountry = DBTaxOne.CreateObject<BacenCountry>();
            var objTableQuery = new TableQuery(baCountry, false);

            if (!string.IsNullOrEmpty(procurarPor))
            {
                objTableQuery.Where.Add(new QueryParam(baCountry.Collumns[BacenCountry.FieldsName.Id], eCondition.Like, procurarPor)
                {
                    Relationship = eRelationship.Or
                });

                objTableQuery.Where.Add(new QueryParam(baCountry.Collumns[BacenCountry.FieldsName.Name], eCondition.Like, procurarPor)
                {
                    Relationship = eRelationship.Or
                });
            }

            objTableQuery.OrderBy.Add(new OrderBy(new QueryParam(baCountry.Collumns[BacenCountry.FieldsName.Name], eOrder.Asc)));

            var qrySelect = SqlDialectFactory.Generator.GetSelectStatment(objTableQuery);

            return baCountry.FillCollection<BacenCountry>(objTableQuery).ToList();
        }

        /// <summary>
        /// GetByKey's result tells whether a row with this Id is already stored, which lets new
        /// records with a duplicate key be rejected.
        /// </summary>
        private bool VerificarSeExisteIdPais(string paisId)
        {
            var dbPais = DBTaxOne.CreateObject<BacenCountry>();
            dbPais.Id = paisId;

            return dbPais.GetByKey();
        }

        /// <summary>
        /// Modified and new records are checked together, and the first failure throws. The caller
        /// passes a copy of the modified list, so this AddRange does not grow the list it later
        /// updates.
        /// </summary>
        private void ValidarPaises(List<BacenCountry> atualizarPaises, List<BacenCountry> adicionarPaises)
        {
            atualizarPaises.AddRange(adicionarPaises);

            foreach (var pais in atualizarPaises)
            {
                // A new record whose Id already exists fails at once. Every other record gets the
                // length checks, so a five-character BacenCode throws.
                if (pais.StateRecord == eState.New && VerificarSeExisteIdPais(pais.Id))
                {
                    throw new Exception($"Já existe um País com o código { pais.Id }.");
                }
                else
                {
                    if (pais.BacenCode.Length > 4)
                    {
                        throw new Exception($"Código BACEN é maior que 4 no País { pais.Name }.");
                    }

                    if (pais.SisComexCode.Length > 10)
                    {
                        throw new Exception($"Código Siscomex é maior que 10 no País { pais.Name }.");
                    }
                }
            }
        }

        public void AtualizarPaisesBACEN(List<BacenCountry> paises)
        {
            try
            {
                using (Nampula.DI.TransManager tm = TransManager.GetTrans())
                {
                    // Records in any other state are left out of every step.
                    var atualizarPaises = paises.Where(c => c.StateRecord == eState.Modified).ToList();
                    var removerPaises = paises.Where(c => c.StateRecord == eState.Removed).ToList();
                    var adicionarPaises = paises.Where(c => c.StateRecord == eState.New).ToList(); ;

                    // Validation runs before any write, so one bad entry blocks the whole batch.
                    ValidarPaises(atualizarPaises.ToList(), adicionarPaises);

                    atualizarPaises.ForEach(c => c.Update());
                    removerPaises.ForEach(c => c.Remove());
                    adicionarPaises.ForEach(c => c.Add());

                    // This line is reached only if validation and every write succeeded.
                    tm.Complete();
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
    }
}
