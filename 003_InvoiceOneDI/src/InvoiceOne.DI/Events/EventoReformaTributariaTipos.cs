/*
 * Exposes the tax-reform event type codes offered by the wizard and answers membership checks for
 * them.
 */
using InvoiceOne.DI.Events;
using System.Collections.Generic;
using System.Linq;

namespace InvoiceOne.DI.Events
{
    public static class EventoReformaTributariaTipos
    {
        /// <summary>
        /// Snapshot of the option codes, taken once at type initialisation and copied into a list.
        /// </summary>
        public static readonly IReadOnlyCollection<int> Eventos = EventoReformaTributariaOpcao
            .ObterOpcoesDoWizard()
            .Select(o => o.Codigo)
            .ToList();

        public static bool Contem(EventTypeEnum tipo)
            => Contem((int)tipo);

        public static bool Contem(int eventTypeId)
            => EventoReformaTributariaOpcao.Contem(eventTypeId);

        /// <summary>
        /// Returns the same answer as Contem, so every tax-reform event type skips web client
        /// synchronisation.
        /// </summary>
        public static bool IgnoraSincronizacaoWebClient(EventTypeEnum tipo)
            => Contem(tipo);

        public static bool IgnoraSincronizacaoWebClient(int eventTypeId)
            => Contem(eventTypeId);
    }
}
