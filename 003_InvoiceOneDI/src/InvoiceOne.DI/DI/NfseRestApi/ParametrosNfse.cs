/*
 * Carries request values as plain auto-properties with no logic or validation: an entity id, two
 * DateTime values, serial values, a batch number, a status and text settings.
 */
namespace InvoiceOne.DI.ApiRestDfe
{
    using System;
    using TaxOne.DI.Nfse;

    public class ParametrosNfse
    {
        public int entidadeId { get; set; }
        
        public string cardcode { get; set; }

        /// <summary>
        /// Nothing here orders datainicial before datafinal, or docSerial before docSerialFinal, so
        /// users of these values must not assume either order.
        /// </summary>
        public DateTime datainicial { get; set; }

        public DateTime datafinal { get; set; }

        public long docSerial { get; set; }

        public long docSerialFinal { get; set; }
        
        public long numeroLoteNfse { get; set; }

        public DocStatusEnum status { get; set; }

        public string companyDb { get; set; }

        public string userName { get; set; }

        public string ambiente { get; set; }


        public long numRps { get; set; }

    }
}
