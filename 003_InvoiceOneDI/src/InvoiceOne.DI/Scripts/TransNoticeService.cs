/*
 * Walks the given companies with one shared TransNoticeUpdate and calls Update only for company
 * databases where Exists returns false.
 */
using System.Collections.Generic;
using InvoiceOne.DI.Settings;

namespace InvoiceOne.DI.Scripts
{
    public class TransNoticeService
    {
        public void UpdateProcs(List<SettingCompany> pCompanies)
        {
            var transNotice = new TransNoticeUpdate();

            foreach (var company in pCompanies)
            {
                // Companies where Exists already returns true are skipped, so running this again
                // leaves them untouched.
                if (!transNotice.Exists(company.CompanyDb))
                {
                    transNotice.Update(company.CompanyDb);
                }
            }
        }
    }
}
