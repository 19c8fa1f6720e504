/*
 * Holds a DF-e query result: status text, LoteDFe batches, alerts, errors, environment,
 * application version, processing time and cStat.
 */
namespace InvoiceOne.DI.Importers.DFe.NFSe.Modelo
{
    using System;
    using System.Collections.Generic;
    using System.Xml.Serialization;

    public class RetornoDaRequsicaoDfe
    {
        public string StatusProcessamento { get; set; }

        public List<LoteDFe> LoteDFe { get; set; }
        
        public List<Menssagem> Alertas { get; set; }

        public List<Menssagem> Erros { get; set; }

        /// <summary>
        /// Errors can arrive in two lists with different element types, Erros of Menssagem and erro
        /// of ErroRet.
        /// </summary>
        public List<ErroRet> erro { get; set; }

        public string TipoAmbiente { get; set; }

        public string VersaoAplicativo { get; set; }

        public DateTime DataHoraProcessamento { get; set; }

        public short cStat { get; set; }



    }

}
