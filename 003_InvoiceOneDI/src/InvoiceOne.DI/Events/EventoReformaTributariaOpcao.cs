/*
 * Holds a fixed, process-wide catalogue of seven tax-reform event options and answers lookups
 * against it by event code. Every static method reads the same Catalogo list, so the wizard grid,
 * code lookups and availability checks all see one set of entries.
 */
using System.Collections.Generic;
using System.Linq;

namespace InvoiceOne.DI.Events
{
    /// <summary>Opção do wizard de evento presente no catálogo estático.</summary>
    public class EventoReformaTributariaOpcao
    {
        /// <summary>
        /// Built once and shared by all callers. The list is read-only, but each entry has public
        /// setters, so changing a property on a returned option changes it for every later lookup.
        /// </summary>
        private static readonly IReadOnlyList<EventoReformaTributariaOpcao> Catalogo = new[]
        {
            new EventoReformaTributariaOpcao
            {
                // Codes must stay unique: ObterPorCodigo returns only the first match, so a
                // duplicate code would hide the later entry.
                Codigo = 112110,
                Titulo = "Pagamento integral",
                Descricao = "Informação de efetivo pagamento integral para liberar crédito presumido do adquirente.",
                Autor = "Emitente",
                Disponivel = true,
                EnvioIndividual = true,
                PermiteRegistroEmMassa = true
            },
            new EventoReformaTributariaOpcao
            {
                Codigo = 112120,
                Titulo = "Importação ALC/ZFM",
                Descricao = "Importação em ALC/ZFM não convertida em isenção.",
                Autor = "Emitente",
                Disponivel = true,
                EnvioIndividual = false,
                PermiteRegistroEmMassa = false
            },
            new EventoReformaTributariaOpcao
            {
                Codigo = 112130,
                Titulo = "Perecimento ou perda",
                Descricao = "Perecimento, perda, roubo ou furto durante o transporte contratado pelo fornecedor.",
                Autor = "Emitente",
                Disponivel = true,
                EnvioIndividual = false,
                PermiteRegistroEmMassa = false
            },
            new EventoReformaTributariaOpcao
            {
                Codigo = 112140,
                Titulo = "Fornecimento não realizado",
                Descricao = "Fornecimento não realizado com pagamento antecipado.",
                Autor = "Emitente",
                Disponivel = true,
                EnvioIndividual = false,
                PermiteRegistroEmMassa = false
            },
            new EventoReformaTributariaOpcao
            {
                Codigo = 112150,
                Titulo = "Previsão de entrega",
                Descricao = "Atualização da data de previsão de entrega.",
                Autor = "Emitente",
                Disponivel = true,
                EnvioIndividual = true,
                PermiteRegistroEmMassa = true
            },
            new EventoReformaTributariaOpcao
            {
                Codigo = 211110,
                Titulo = "Crédito presumido",
                Descricao = "Solicitação de apropriação de crédito presumido.",
                Autor = "Emitente/Destinatário",
                Disponivel = true,
                EnvioIndividual = false,
                PermiteRegistroEmMassa = false
            },
            new EventoReformaTributariaOpcao
            {
                Codigo = 110001,
                Titulo = "Cancelamento de evento",
                Descricao = "Cancelamento de um evento da Reforma Tributária já autorizado.",
                Autor = "Autor do evento cancelado",
                Disponivel = true,
                EnvioIndividual = true,
                PermiteRegistroEmMassa = false,
                OcultarNoWizard = true
            }
        };

        /// <summary>
        /// The event type code that every static lookup compares against.
        /// </summary>
        public int Codigo { get; set; }
        public string Titulo { get; set; }
        public string Descricao { get; set; }
        public string Autor { get; set; }
        /// <summary>
        /// Only EstaDisponivel reads this. Every listed entry sets it to true, so for these codes
        /// EstaDisponivel and Contem give the same answer.
        /// </summary>
        public bool Disponivel { get; set; }
        public bool EnvioIndividual { get; set; }
        /// <summary>
        /// This flag alone decides DescricaoTipoEnvio. False yields "Individual" whatever
        /// EnvioIndividual holds, so 112120 (both false) and 110001 (EnvioIndividual true) both
        /// show "Individual".
        /// </summary>
        public bool PermiteRegistroEmMassa { get; set; }
        /// <summary>
        /// Only code 110001 sets this. ObterOpcoesDoWizard does not apply it and still returns that
        /// entry.
        /// </summary>
        public bool OcultarNoWizard { get; set; }

        /// <summary>Descrição curta usada no grid do wizard (ex.: "Individual" ou "Em lote").</summary>
        public string DescricaoTipoEnvio => PermiteRegistroEmMassa ? "Em lote" : "Individual";

        /// <summary>
        /// Returns the shared catalogue itself, all seven entries in declaration order, not a copy.
        /// </summary>
        public static IReadOnlyList<EventoReformaTributariaOpcao> ObterOpcoesDoWizard() => Catalogo;

        /// <summary>
        /// Returns null when no entry has the code, for example ObterPorCodigo(0).
        /// </summary>
        public static EventoReformaTributariaOpcao ObterPorCodigo(int codigo) =>
            Catalogo.FirstOrDefault(o => o.Codigo == codigo);

        public static bool Contem(int eventTypeId) => Catalogo.Any(o => o.Codigo == eventTypeId);

        /// <summary>
        /// An unknown code gives false, the same as a known code whose Disponivel is false.
        /// </summary>
        public static bool EstaDisponivel(int eventTypeId) =>
            Catalogo.Any(o => o.Codigo == eventTypeId && o.Disponivel);
    }
}
