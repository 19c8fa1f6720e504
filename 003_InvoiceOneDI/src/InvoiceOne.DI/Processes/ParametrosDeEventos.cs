/*
 * Groups the reason, protocol, target processes and extemporaneous flag for one event request.
 */
using System.Collections.Generic;
using InvoiceOne.DI.Models;

namespace InvoiceOne.DI.Processes
{
    public class ParametrosDeEventos
    {
        public string Motivo { get; set; }
        public string Protocolo { get; set; }
        public List<Process> Processes { get; set; }
        public bool IsExtemporaneous { get; set; }
    }
}
