/*
 * Starts the TaxOne database adapter with the shared connection parameters, after setting
 * NotCheckVersion.
 */
using Nampula.DI;

namespace InvoiceOne.DI
{
    public class DbTaxOneUpdater
    {
        public static void UpdateIfNotExists()
        {
            var dataBaseAdapter = (DataBaseAdapter)new TaxOne.DI.DBTaxOne();
            dataBaseAdapter.NotCheckVersion = true;
            dataBaseAdapter.Start(Connection.Instance.ConnectionParameter);
        }
    } 
}
