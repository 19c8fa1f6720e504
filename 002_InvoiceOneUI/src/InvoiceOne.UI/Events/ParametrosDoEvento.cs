/*
 * Bundles batch ids, Caminho and EventProcessNfe items together.
 */
using InvoiceOne.DI.Events;
using System;
using System.Collections.Generic;

namespace InvoiceOne.UI.Events
{
    public class ParametrosDoEvento
    {
        public List<Int64> BatchIds { get; set; }
        public String Caminho { get; set; }
        /// <summary>
        /// Internal setter: only this assembly can replace the list.
        /// </summary>
        public List<EventProcessNfe> Eventos { get; internal set; }
    }
}
