/*
 * Defines the e-mail provider lookup table, keyed by ProvedorDeEmailEnum, and supplies its
 * starting rows just before the base adapter loads values.
 */
using Nampula.DI;
using System.Collections.Generic;
using TaxOne.Comum.Email.Modelo;

namespace InvoiceOne.DI.Settings
{
    public class ProvedorDeEmail : TableAdapterDomain<ProvedorDeEmailEnum>
    {
        public struct Definition
        {
            public readonly static string TableName = "ProvedorDeEmail";
        }
        public ProvedorDeEmail() : base(ProvedorDeEmail.Definition.TableName)
        {
            // Subscribing here rebuilds the seed list whenever the base raises OnBeforeLoadValues.
            OnBeforeLoadValues += EmissionType_OnBeforeLoadValues;
        }
        private void EmissionType_OnBeforeLoadValues(object sender, TableAdapterEventArgs e)
        {
            // Three seed rows pair enum members with display text; both OAuth2 entries map to
            // API-based providers.
            InicialValues = new List<TableAdapter>()
            {
                new ProvedorDeEmail() { ID = ProvedorDeEmailEnum.SMTP, Description = "SMTP" },
                new ProvedorDeEmail() { ID = ProvedorDeEmailEnum.GoogleGmailApi, Description = "Google OAuth2" },
                new ProvedorDeEmail() { ID = ProvedorDeEmailEnum.MicrosoftOutlookApi, Description = "Microsoft OAuth2" },

            };
        }
    }
}
