using Nampula.DI;
using Nampula.DI.B1.Catalogos;
using Nampula.DI.B1.Helpers;
using Nampula.DI.B1.Itens;
using Nampula.DI.TaxPlus;
using TaxOne.Cte.Sefaz.Minimo.Cte.v400.Structs;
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
