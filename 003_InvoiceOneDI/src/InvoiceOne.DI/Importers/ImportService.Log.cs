/*
 * Declares the single static logger shared by the other parts of ImportService, created once for
 * the class type.
 */
using Nampula.DI;
using Nampula.DI.B1.Helpers;
using Nampula.DI.B1.Itens;
using InvoiceOne.DI.Importers.Infra;
using InvoiceOne.DI.Settings;
using System.Collections.Generic;
using TaxOne.Tipos.Log;

namespace InvoiceOne.DI.Importers
{
    public partial class ImportService
    {

        private static readonly ILog LOG = LogFactory.GetLogger(typeof(ImportService));
    }
}
