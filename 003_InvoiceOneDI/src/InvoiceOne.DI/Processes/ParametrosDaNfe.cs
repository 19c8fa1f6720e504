/*
 * Carries the parameters for one NF-e run as plain settable properties: company, business partner,
 * date window, numbering, batch, status and optional filters on value, route, state, access key,
 * tax id and note type. It has no methods and checks nothing. The only computed members are the
 * two decimal totals, which are read from the string bounds on each access.
 */
using System;
using TaxOne.Tipos;

namespace InvoiceOne.DI.Processes
{
    public class ParametrosDaNfe
    {
        public const string TodosOsTiposDeNota = "*";
        
        /// <summary>Empresa a ser gerada NF-e.</summary>
        public int CompanyId { get; set; }

        /// <summary>Código do Parceiro de Negócio.</summary>
        public string CardCode { get; set; }

        /// <summary>Data de Início.</summary>
        public DateTime? DateStart { get; set; }

        /// <summary>Data de Fim.</summary>
        public DateTime? DateEnd { get; set; }

        /// <summary>Métodos para geração de numeração da NF-e.</summary>
        public int DocSerial { get; set; }

        /// <summary>Tipo de numeração da NF-e.</summary>
        public int SerieStr { get; set; }

        /// <summary>Lote da NF-e.</summary>
        public long BatchId { get; set; }
        
        /// <summary>Status na qual o arquivo se encontra.</summary>
        public ProcessStatusEnum Status { get; set; }

        public string CompanyDb { get; set; }
        public string UserName { get; set; }

        public string Rota { get; set; }
        public string Uf { get; set; }
        public string ChaveAcesso { get; set; }
        public string CpfCnpj { get; set; }
        public bool ExigeNfeImpressa { get; set; }
        /// <summary>
        /// Defaults to false, so date filtering applies unless a caller turns it off.
        /// </summary>
        public bool NaoFiltrarPorData { get; set; } = false;

        public int CodigoTitular { get; set; }
        public string ValorMinimo { get; set; }
        public string ValorMaximo { get; set; }
        public int DocEntry { get; set; }
        public int TipoDocumento { get; set; }
        public string CardName { get; set; }
        public string TipoDeNotaDeCredito { get; set; }
        public string TipoDeNotaDeDebito { get; set; }
        /// <summary>
        /// Derived from ValorMinimo on each read. A null or empty ValorMinimo gives 0 rather than
        /// no bound. The setter discards its value, so change ValorMinimo to change this total.
        /// </summary>
        public decimal ValorTotalMin
        {
            get => String.IsNullOrEmpty(ValorMinimo) ? decimal.Zero : ValorMinimo.ParseDecimalXml(); 
            set { }
            
        }
        /// <summary>
        /// Mirrors ValorTotalMin for ValorMaximo: an empty bound reads as 0, and assignments here
        /// have no effect.
        /// </summary>
        public decimal ValorTotalMax
        {
            get => String.IsNullOrEmpty(ValorMaximo) ? decimal.Zero : ValorMaximo.ParseDecimalXml(); 
            set { }
        }
    }
}
