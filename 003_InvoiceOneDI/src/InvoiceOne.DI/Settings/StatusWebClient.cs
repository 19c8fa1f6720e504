/*
 * Defines the fixed set of web-client statuses as an enum and as a lookup table built on
 * TableAdapterDomain, keyed by that enum. The enum values run from 0 to 23 without gaps, plus
 * three extra names that reuse existing values. Just before values load, the handler sets
 * InicialValues to one StatusWebClient per distinct value, each with its Portuguese description.
 * The enum and that list must therefore be kept in step by hand.
 */
using Nampula.DI;
using System.Collections.Generic;

namespace InvoiceOne.DI.Settings
{
    /// <summary>
    /// Statuses are keyed by their integer values, so existing numbers must keep their meaning. A
    /// new status takes the next free number here and needs a matching entry in InicialValues.
    /// </summary>
    public enum StatusWebClientEnum
    {
        Nenhum = 0,
        PendenteAutorizacao = 1,
        PendenteCancelamento = 2,
        PendenteCartaDeCorrecao = 3,
        PendenteInutilizacao = 4,
        SincronizadoAutorizacao = 5,
        SincronizadoCancelamento = 6,
        SincronizadoCartaDeCorrecao = 7,
        SincronizadoInutilizacao = 8,
        /// <summary>
        /// Erro is 9; the alias Error further down resolves to this same value.
        /// </summary>
        Erro = 9,
        PendenteProrrogacao = 10,
        PendenteAtorInteressado = 11,
        SincronizadoProrrogacao = 12,
        SincronizadoAtorInteressado = 13,
        PendenteInsucessoEntrega = 14,
        SincronizadoInsucessoEntrega = 15,
        /// <summary>
        /// PendenteEvento and SincronizadoEvento are described in InicialValues as tax-reform
        /// events.
        /// </summary>
        PendenteEvento = 16,
        SincronizadoEvento = 17,
        /// <summary>
        /// SincronizadoRejeicao has no Pendente counterpart, unlike the other Sincronizado
        /// statuses.
        /// </summary>
        SincronizadoRejeicao = 18,
        PendenteEconf = 19,
        SincronizadoEconf = 20,
        AguardandoSincronizacao = 21,
        // o retorno da autorização marca assim a nota da empresa que usa o canhoto digital (nuvem)
        Processo = AguardandoSincronizacao,
        AguardandoProcessamento = 22,
        AguardandoCalculoDeImposto = 23,
        // outros nomes dos mesmos status, como o serviço de sincronização com a nuvem os lê
        Create = Nenhum,
        Error = Erro
    }
    /// <summary>
    /// Classe de domínio ao qual representa a tabela: StatusWebClient
    /// </summary>
    public class StatusWebClient : TableAdapterDomain<StatusWebClientEnum>
    {
        #region DEFINITION > 
        public struct Definition
        {
            public static readonly string TableName = "StatusWebClient";
        }
        #endregion

        #region CONSTRUTORES
        /// <summary>
        /// Construtor da Classe de dominio
        /// </summary>
        public StatusWebClient() : base(Definition.TableName)
        {
            // The initial rows are attached to the load event, so they are supplied each time
            // values are about to be loaded.
            OnBeforeLoadValues += StatusWebClient_OnBeforeLoadValues;
        }

        /// <summary>
        /// Builds 24 entries in numeric order, one for each value from 0 to 23. The aliases are
        /// left out, since an entry for one would repeat an existing ID.
        /// </summary>
        private void StatusWebClient_OnBeforeLoadValues(object Sender, TableAdapterEventArgs e)
        {
            // InicialValues is replaced rather than appended to, so this list is the whole set
            // handed to the base class.
            InicialValues = new List<TableAdapter>
            {
                new StatusWebClient {ID = StatusWebClientEnum.Nenhum, Description = "Nenhum"},
                new StatusWebClient {ID = StatusWebClientEnum.PendenteAutorizacao, Description = "Pendente (Autorização)"},
                new StatusWebClient {ID = StatusWebClientEnum.PendenteCancelamento, Description = "Pendente (Cancelamento)"},
                new StatusWebClient {ID = StatusWebClientEnum.PendenteCartaDeCorrecao, Description = "Pendente (Carta de Correção)"},
                new StatusWebClient {ID = StatusWebClientEnum.PendenteInutilizacao, Description = "Pendente (Inutilização)"},
                new StatusWebClient {ID = StatusWebClientEnum.SincronizadoAutorizacao, Description = "Sincronizado (Autorização)"},
                new StatusWebClient {ID = StatusWebClientEnum.SincronizadoCancelamento, Description = "Sincronizado (Cancelamento)"},
                new StatusWebClient {ID = StatusWebClientEnum.SincronizadoCartaDeCorrecao, Description = "Sincronizado (Carta de Correção)"},
                new StatusWebClient {ID = StatusWebClientEnum.SincronizadoInutilizacao, Description = "Sincronizado (Inutilização)"},
                new StatusWebClient {ID = StatusWebClientEnum.Erro, Description = "Erro"},
                new StatusWebClient {ID = StatusWebClientEnum.PendenteProrrogacao, Description = "Pendente (Prorrogação)"},
                new StatusWebClient {ID = StatusWebClientEnum.PendenteAtorInteressado, Description = "Pendente (Ator Interessado)"},
                new StatusWebClient {ID = StatusWebClientEnum.SincronizadoProrrogacao, Description = "Sincronizado (Prorrogação)"},
                new StatusWebClient {ID = StatusWebClientEnum.SincronizadoAtorInteressado, Description = "Sincronizado (Ator Interessado)"},
                new StatusWebClient {ID = StatusWebClientEnum.PendenteInsucessoEntrega, Description = "Pendente (Insucesso Entrega)"},
                new StatusWebClient {ID = StatusWebClientEnum.SincronizadoInsucessoEntrega, Description = "Sincronizado (Insucesso Entrega)"},
                new StatusWebClient {ID = StatusWebClientEnum.PendenteEvento, Description = "Pendente (Evento Reforma Tributária)"},
                new StatusWebClient {ID = StatusWebClientEnum.SincronizadoEvento, Description = "Sincronizado (Evento Reforma Tributária)"},
                new StatusWebClient {ID = StatusWebClientEnum.SincronizadoRejeicao, Description = "Sincronizado (Rejeição)"},
                new StatusWebClient {ID = StatusWebClientEnum.PendenteEconf, Description = "Pendente (ECONF)"},
                new StatusWebClient {ID = StatusWebClientEnum.SincronizadoEconf, Description = "Sincronizado (ECONF)"},
                new StatusWebClient {ID = StatusWebClientEnum.AguardandoSincronizacao, Description = "Aguardando Sincronização"},
                new StatusWebClient {ID = StatusWebClientEnum.AguardandoProcessamento, Description = "Aguardando Processamento"},
                new StatusWebClient {ID = StatusWebClientEnum.AguardandoCalculoDeImposto, Description = "Aguardando Cálculo de Imposto"}
            };
        }

        /// <summary>
        /// Construtor da Classe de dominio atraves da Classe StatusWebClient
        /// </summary>
        /// <param name="pStatusWebClient">Classe de dominio StatusWebClient</param>
        public StatusWebClient(StatusWebClient pStatusWebClient) : this() { CopyBy(pStatusWebClient); }

        #endregion
    }
}
