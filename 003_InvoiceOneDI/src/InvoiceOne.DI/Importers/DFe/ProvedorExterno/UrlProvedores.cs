/*
 * Maps a document model number and a service name to a relative endpoint path of the external
 * provider. The paths live in one static dictionary keyed by the string model_service_version.
 * Each internal helper fixes the service name and calls UrlDe, which looks the key up and throws
 * when there is no entry. The dictionary is filled once during static initialisation and is shared
 * by all instances.
 */
using System;
using System.Collections.Generic;

namespace InvoiceOne.DI.Importers.DFe.ProvedorExterno
{
    public class UrlProvedores
    {
        /// <summary>
        /// The key holds the model number, not the constant's name, so callers must pass these same
        /// integers as modeloId.
        /// </summary>
        private const int MODELO_NFE = 1;
        private const int MODELO_NFCE = 2;
        private const int MODELO_NFSE = 3;
        private const int MODELO_CTE = 4;
        private const int MODELO_CTEOS = 5;
        private const int MODELO_NFCOM = 6;
        /// <summary>
        /// Version strings form the last key segment, and every entry in the table is registered
        /// under 1.00.
        /// </summary>
        public const string VERSAO_200 = "2.00";
        public const string VERSAO_100 = "1.00";
        /// <summary>
        /// Service names form the middle key segment. Because UrlDe is public, a caller passing the
        /// literal "ENTRADA" reaches the same entry as Entrada(). Matching is case-sensitive, since
        /// the dictionary uses the default comparer.
        /// </summary>
        private const string ENTRADA = "ENTRADA";
        private const string SAIDA = "SAIDA";
        private const string EVENTOS = "EVENTOS";
        private const string DANFE = "DANFE";
        private const string XML_AUTORIZADO = "XML_AUTORIZADO";
        private const string MANIFIESTO = "MANIFIESTO";
        private const string MANIFIESTO_RETORNO = "MANIFIESTO_RETORNO";
        private const string SINCRONIZACAO = "SINCRONIZACAO";
        private const string UTILITY = "UTILITY";

        /// <summary>
        /// Not every model has every service. For example, model 2 only has SAIDA and model 6 only
        /// has UTILITY, so any other combination ends in the exception in UrlDe.
        /// </summary>
        static readonly Dictionary<String, String> Urls = new Dictionary<String, String>
        {            
            //Entrada
            { $"{MODELO_NFE}_{ENTRADA}_{VERSAO_100}", "/v1/nfe/received" },

            //Saída
            { $"{MODELO_NFE}_{SAIDA}_{VERSAO_100}", "/v1/nfe/emitted" },
            { $"{MODELO_NFCE}_{SAIDA}_{VERSAO_100}", "/v1/nfce/emitted" },

            //Nfse             
            { $"{MODELO_NFSE}_{ENTRADA}_{VERSAO_100}", "/v2/nfse/received" },

            //Eventos
            { $"{MODELO_NFE}_{EVENTOS}_{VERSAO_100}", "/v1/events/nfe" },
            { $"{MODELO_NFSE}_{EVENTOS}_{VERSAO_100}", "/v1/nfse/events" },
            { $"{MODELO_NFSE}_{SAIDA}_{VERSAO_100}", "/v1/nfse/emitted" },

            //CTe
            { $"{MODELO_CTE}_{ENTRADA}_{VERSAO_100}", "/v1/cte/taker" },
            { $"{MODELO_CTE}_{SAIDA}_{VERSAO_100}", "/v1/cte/not-taker" },
            { $"{MODELO_CTE}_{EVENTOS}_{VERSAO_100}", "/v2/cte/events" },

            //CTeOs
            { $"{MODELO_CTEOS}_{ENTRADA}_{VERSAO_100}", "/v1/cte-os/taker" },
            { $"{MODELO_CTEOS}_{SAIDA}_{VERSAO_100}", "/v1/cte-os/not-taker" },
            { $"{MODELO_CTEOS}_{EVENTOS}_{VERSAO_100}", "/v1/cte-os/events" },            

            //Danfe
            { $"{MODELO_NFE}_{DANFE}_{VERSAO_100}", "/v1/nfe/danfe" },
            { $"{MODELO_NFSE}_{DANFE}_{VERSAO_100}", "/v1/nfse/danfse" }, 
            { $"{MODELO_CTE}_{DANFE}_{VERSAO_100}", "/v1/cte/dacte" }, 
            { $"{MODELO_CTEOS}_{DANFE}_{VERSAO_100}", "/v1/cte-os/dacteos" }, 

            //Manifesto
            { $"{MODELO_NFE}_{MANIFIESTO}_{VERSAO_100}", "/v1/nfe/manifest" },
            { $"{MODELO_NFE}_{MANIFIESTO_RETORNO}_{VERSAO_100}", "/v1/nfe/manifest/status" },

            //Sincronizacao
            { $"{MODELO_NFE}_{SINCRONIZACAO}_{VERSAO_100}", "/v1/nfe/received/status" },

            //Utility
            { $"{MODELO_NFCOM}_{UTILITY}_{VERSAO_100}", "/v1/utility/search" },
        };

        /// <summary>
        /// Each helper fixes the service segment; for example, Entrada(4) looks up "4_ENTRADA_1.00"
        /// and returns "/v1/cte/taker".
        /// </summary>
        internal string Entrada(int modeloId, string versao = VERSAO_100) => UrlDe(modeloId, ENTRADA, VERSAO_100);
        internal string Saida(int modeloId, string versao = VERSAO_100) => UrlDe(modeloId, SAIDA, VERSAO_100);
        internal string Eventos(int modeloId, string versao = VERSAO_100) => UrlDe(modeloId, EVENTOS, VERSAO_100);
        internal string Danfe(int modeloId, string versao = VERSAO_100) => UrlDe(modeloId, DANFE, VERSAO_100);
        internal string Manifesto(int modeloId, string versao = VERSAO_100) => UrlDe(modeloId, MANIFIESTO, VERSAO_100);
        internal string ManifestoRetorno(int modeloId, string versao = VERSAO_100) => UrlDe(modeloId, MANIFIESTO_RETORNO, VERSAO_100);
        internal string Sincronizacao(int modeloId, string versao = VERSAO_100) => UrlDe(modeloId, SINCRONIZACAO, VERSAO_100);
        internal string Utility(int modeloId, string versao = VERSAO_100) => UrlDe(modeloId, UTILITY, VERSAO_100);

        public string UrlDe(int modeloId, string servico, string versao = VERSAO_100)
        {
            // For example, modeloId 3 with servico EVENTOS gives the key "3_EVENTOS_1.00", which
            // resolves to "/v1/nfse/events".
            var key = $"{modeloId}_{servico}_{VERSAO_100}";
            if (Urls.TryGetValue(key, out var url))
            {
                return url;
            }

            // A missing combination throws a plain Exception instead of returning null or an empty
            // string, so no caller can build a URL from an absent path.
            throw new Exception("Não foi encontrado Url para o serviço solicitado.");
        }
    }
}
