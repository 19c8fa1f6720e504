/*
 * Lists the ISS tax regimes as an enum and as a lookup table built on TableAdapterDomain, keyed by
 * that enum. Just before values load, the handler supplies seven rows, one per enum value, each
 * with its Portuguese description.
 */
using Nampula.DI;
using System.Collections.Generic;

namespace InvoiceOne.DI.Settings
{
    public enum TaxRegimeIssEnum
    {
        /// <summary>
        /// None (0) is described as not informed, so a zero regime reads as missing rather than as
        /// a real regime.
        /// </summary>
        None = 0,
        MicroempresaMunicipal = 1,
        Estimativa = 2,
        SociedadeDeProfissionais = 3,
        Cooperativa = 4,
        MicroempresarioIndividual = 5,
        /// <summary>
        /// A new regime takes the next number, 7, and also needs its own entry in InicialValues,
        /// which is written out by hand.
        /// </summary>
        MicroempresArioEmpresaDePequenoPorte = 6
    }

    /// <summary>
    /// Classe de domínio ao qual representa a tabela: TaxRegimeIss
    /// </summary>
    public class TaxRegimeIss : TableAdapterDomain<TaxRegimeIssEnum>
    {
        #region DEFINITION > 
        public struct Definition
        {
            public static readonly string TableName = "TaxRegimeIss";
        }
        #endregion

        #region CONSTRUTORES
        /// <summary>
        /// Construtor da Classe de dominio
        /// </summary>
        public TaxRegimeIss() : base(Definition.TableName)
        {
            // Hooking the load event means the regime rows are provided whenever this table's
            // values are about to be loaded.
            OnBeforeLoadValues += TaxRegimeIss_OnBeforeLoadValues;
        }

        private void TaxRegimeIss_OnBeforeLoadValues(object Sender, TableAdapterEventArgs e)
        {
            // Replaced on every load. The entries follow enum order from 0 to 6, so each enum
            // value has exactly one description.
            InicialValues = new List<TableAdapter>
            {
                new TaxRegimeIss {ID = TaxRegimeIssEnum.None, Description = "Não informado"},
                new TaxRegimeIss {ID = TaxRegimeIssEnum.MicroempresaMunicipal, Description = "Microempresa Municipal"},
                new TaxRegimeIss {ID = TaxRegimeIssEnum.Estimativa, Description = "Estimativa"},
                new TaxRegimeIss {ID = TaxRegimeIssEnum.SociedadeDeProfissionais, Description = "Sociedade de Profissionais"},
                new TaxRegimeIss {ID = TaxRegimeIssEnum.Cooperativa, Description = "Cooperativa"},
                new TaxRegimeIss {ID = TaxRegimeIssEnum.MicroempresarioIndividual, Description = "Microempresário Individual (MEI)"},
                new TaxRegimeIss {ID = TaxRegimeIssEnum.MicroempresArioEmpresaDePequenoPorte, Description = "Microempresário e Empresa de Pequeno Porte (ME/EPP)"},
            };
        }

        /// <summary>
        /// Construtor da Classe de dominio atraves da Classe TaxRegimeIss
        /// </summary>
        /// <param name="pTaxRegimeEnum">Classe de dominio TaxRegimeIss</param>
        public TaxRegimeIss(TaxRegimeIss pTaxRegimeEnum) : this() { CopyBy(pTaxRegimeEnum); }

        #endregion
    }
}
