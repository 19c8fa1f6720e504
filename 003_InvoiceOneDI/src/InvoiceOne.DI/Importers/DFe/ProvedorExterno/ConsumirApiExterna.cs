/*
 * Plain data holders: RequisicaoEnvio carries an entity id and three API credential strings, and
 * RequisicaoRetorno carries an entity id, document type, integration model, returned documents, an
 * error flag with message, and two cursor values.
 */
using Newtonsoft.Json;
using RestSharp;
using System;
using System.Collections.Generic;
using System.Web;

namespace InvoiceOne.DI.Importers.DFe.ProvedorExterno
{
    public class RequisicaoEnvio
    {
        public int EntidadeId { get; set; }
        public string X_API_ID { get; set; }
        public string X_API_KEY { get; set; }
        public string X_API_PERMISSION_ID { get; set; }
    }
    
    public class RequisicaoRetorno
    {

        public RequisicaoRetorno()
        {
            // A new instance starts with an empty list rather than null, so callers can add to or
            // iterate XmlDfe directly.
            XmlDfe = new List<RetornoDfe>();
        }
        public int EntidadeId { get; set; }

        public TipoDocumentoEnumEnum TipoDocEnum { get; set; }
        public ModeloIntegracaoDfeEnum ModeloDfe { get; set; }
        public List<RetornoDfe> XmlDfe { get; set; }
        public Boolean Erro { get; set; }
        public string Mensagem { get; set; }

        public long Cursor { get; set; }
        public long ProximoCursor { get; set; }

        /// <summary>
        /// True only when TipoDocEnum is Evento.
        /// </summary>
        public bool IsEvento()
        {
            return TipoDocEnum == TipoDocumentoEnumEnum.Evento;
        }
    }
}
