/*
 * Declares the static _docTypes map, which starts empty, is shared by all EventListForm instances
 * and maps object keys to strings.
 */
using System.Collections.Generic;
using Nampula.UI;
using InvoiceOne.DI;
using System.Windows.Forms;
using TaxOne.Tipos;
using InvoiceOne.UI.Properties;
using TaxOne.UI;
using TaxOne.Comum;
using Nampula.DI;
using Nampula.DI.B1;

namespace InvoiceOne.UI.Events
{
    public partial class EventListForm : Nampula.UI.Form
    {
        private static Dictionary<object, string> _docTypes = new Dictionary<object, string>();
    }
}
