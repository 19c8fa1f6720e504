using Nampula.DI;
using System.Collections.Generic;

namespace InvoiceOne.DI.Settings
{
    public enum TaxRegimeEnum
    {
        None = 0,
        Simple = 1,
        Excess = 2,
        Normal = 3,
        MEI = 4
    }

    /// <summary>
    /// Classe de domínio ao qual representa a tabela: TaxRegime
    /// </summary>
    public class TaxRegime : TableAdapterDomain<TaxRegimeEnum>
    {
        #region DEFINITION > 
        public struct Definition
        {
            public static readonly string TableName = "TaxRegime";
        }
        #endregion

        #region CONSTRUTORES
        /// <summary>
        /// Construtor da Classe de dominio
        /// </summary>
        public TaxRegime() : base(Definition.TableName)
        {
            OnBeforeLoadValues += TaxRegime_OnBeforeLoadValues;
        }

        private void TaxRegime_OnBeforeLoadValues(object Sender, TableAdapterEventArgs e)
        {
            InicialValues = new List<TableAdapter>
            {
                new TaxRegime {ID = TaxRegimeEnum.None, Description = "Não informado"},
                new TaxRegime {ID = TaxRegimeEnum.Simple, Description = "Simples Nacional"},
                new TaxRegime {ID = TaxRegimeEnum.Excess, Description = "Simples Nacional – excesso de sublimite de receita bruta"},
                new TaxRegime {ID = TaxRegimeEnum.Normal, Description = "Regime Normal"},
                new TaxRegime {ID = TaxRegimeEnum.MEI, Description = "Simples Nacional - Microempreendedor Individual - MEI"},
            };
        }

        /// <summary>
        /// Construtor da Classe de dominio atraves da Classe TaxRegime
        /// </summary>
        /// <param name="pTaxRegimeEnum">Classe de dominio TaxRegime</param>
        public TaxRegime(TaxRegime pTaxRegimeEnum) : this() { CopyBy(pTaxRegimeEnum); }

        #endregion
    }
}
