#region Usings
using InvoiceOne.DI.Settings;
using System;
using System.Collections.Generic;
#endregion

namespace InvoiceOne.DI.Models
{
    /// <summary>
    /// Está classe representa as declarações de importação.
    /// </summary>
    public class NotaFiscalLinhaDi
    {
        #region Constructor
        /// <summary>
        ///   Inicializa o modelo de dto com os valores default.
        /// </summary>
        public NotaFiscalLinhaDi()
        {
            if (Adicoes == null)
            {
                Adicoes = new List<NotaFiscalLinhaDiAdicao>();
            }
        }
        #endregion

        #region Public Properties

        /// <summary>
        ///   Numero da declaraçao de Importação.
        /// </summary>
        public string NumDi { get; set; }

        /// <summary>
        ///   Data da DI de importacao.
        /// </summary>
        public DateTime DataDi { get; set; }

        /// <summary>
        ///   Local de desembaraço alfandegário.
        /// </summary>
        public string LocalDesembaraco { get; set; }

        /// <summary>
        ///   UF em que foi realizado o desembaraço alfandegario.
        /// </summary>
        public string UfLocalDesembaraco { get; set; }

        /// <summary>
        ///   Data do desembaraco alfandegario.
        /// </summary>
        public DateTime DataDesembaraco { get; set; }

        /// <summary>
        ///   Via de transporte.
        /// </summary>
        public ViaDeTransporteEnum ViaDeTransporte { get; set; }

        /// <summary>
        ///   Valor da AFRMM.
        /// </summary>
        public decimal ValorAfrmm { get; set; }

        /// <summary>
        ///   Tipo de importacao indireta.
        /// </summary>
        public TipoDeIntermedioEnum TipoDeIntermedio { get; set; }

        /// <summary>
        ///   CNPJ do adquirente.
        /// </summary>
        public string CnpjCpfAdiquirente { get; set; }

        /// <summary>
        ///   Uf do adquirente.
        /// </summary>
        public string UfAdiquirente { get; set; }

        /// <summary>
        ///   Codigo do exportador logo depois do campo 23 da DI.
        /// </summary>
        public string CodigoExportador { get; set; }
        
        /// <summary>
        ///     Pega ou define as adicoes da declaração de importação.    
        /// </summary>
        public List<NotaFiscalLinhaDiAdicao> Adicoes { get; set; }

        #endregion
    }
}
