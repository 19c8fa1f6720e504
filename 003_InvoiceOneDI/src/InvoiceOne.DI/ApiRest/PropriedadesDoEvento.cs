/*
 * Carries an event description together with its email-sending status and web client status.
 */
using InvoiceOne.DI.Events;
using TaxOne.Tipos;

namespace InvoiceOne.DI.ApiRest
{
    public class PropriedadesDoEvento
    {
        public InvoiceOne.DI.Settings.EnvioDeEmailStatusEnum EnvioDeEmailStatusEnum { get; set; }
        public InvoiceOne.DI.Settings.StatusWebClientEnum StatusWebClientEnum { get; set; }
        public string DescEvento { get; set; }
    }
}
