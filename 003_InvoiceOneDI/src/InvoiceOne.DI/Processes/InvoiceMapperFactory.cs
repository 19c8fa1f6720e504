/*
 * Picks the mapper for a process: the company's ConsiderarSchemasSefaz setting forces
 * InvoiceMapper400RTrib, and otherwise the layout version decides.
 */
using InvoiceOne.DI.Models;
using InvoiceOne.DI.Settings;

namespace InvoiceOne.DI.Processes
{
    public class InvoiceMapperFactory
    {
        private readonly SettingService _settingService = new SettingService();

        public IInvoiceMapper CreatInvoiceMapper(Process process)
        {
            if (_settingService.GetSettingByCompanyId(process.CompanyId).ConsiderarSchemasSefaz)
            {
                return new InvoiceMapper400RTrib(false);
            }

            // Any other version, including null, falls back to the 3.10 mapper.
            switch (process.LayoutVersion)
            {
                case "3.10":
                    return new InvoiceMapper310();
                case "4.00":
                    return new InvoiceMapper400(false);
                default:
                    return new InvoiceMapper310();
            }
        }
    }
}
