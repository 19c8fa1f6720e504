/*
 * Carries filter values for events (company, business partner, date range, document numbers,
 * batch, status, user and event type) plus an EventProcessNfe, with no logic beyond the fallback
 * in EventProcess.
 */
using System;
using InvoiceOne.DI.Processes;

namespace InvoiceOne.DI.Events
{
    public class EventFilters
    {
        private EventProcessNfe _eventProcess;

        public int CompanyId { get; set; }
        public string CompanyName { get; set; }
        public string CardCode { get; set; }
        public string CardName { get; set; }
        public DateTime? DateStart { get; set; }
        public DateTime? DateEnd { get; set; }
        public int DocSerial { get; set; }
        public string KeyNfe { get; set; }
        public int DocEntry { get; set; }
        public int IdEvento { get; set; }
        public int DocNum { get; set; }
        public int DocType { get; set; }
        public long BatchId { get; set; }
        public ProcessStatusEnum ProcessStatus { get; set; }
        public string CompanyDb { get; set; }
        public string UserName { get; set; }
        public EventTypeEnum EventType { get; set; }
        /// <summary>
        /// With no value assigned, the getter builds a new EventProcessNfe on every read and does
        /// not store it, so changes made to that instance are lost unless it is assigned back
        /// through the setter.
        /// </summary>
        public EventProcessNfe EventProcess
        {
            get => _eventProcess ?? new EventProcessNfe();
            set => _eventProcess = value;
        }

    }
}
