/*
 * Defines a lookup table of entity search criteria keyed by CriterioEntidadeEnum and named by
 * Definition.TableName. The constructor hooks OnBeforeLoadValues so that, whenever the base class
 * raises it, the handler supplies four seed rows, each pairing an enum member with a display
 * label.
 */
using System.Collections.Generic;
using Nampula.DI;

namespace InvoiceOne.DI.Importers
{
    public class CriterioDePesquisaEntidade : TableAdapterDomain<CriterioEntidadeEnum>
    {
        #region Construtor

        public CriterioDePesquisaEntidade() : base(Definition.TableName)
        {
            // Each instance subscribes here, including the seed rows the handler builds, since
            // each new CriterioDePesquisaEntidade runs this constructor.
            OnBeforeLoadValues += EntityBy_OnBeforeLoadValues;
        }

        private void EntityBy_OnBeforeLoadValues(object Sender, TableAdapterEventArgs e)
        {
            InicialValues = new List<TableAdapter>()
                            {
                                new CriterioDePesquisaEntidade { ID = CriterioEntidadeEnum.Nenhum, Description = "Nenhum" },
                                new CriterioDePesquisaEntidade { ID = CriterioEntidadeEnum.Xlog, Description = "xLog" },
                                new CriterioDePesquisaEntidade { ID = CriterioEntidadeEnum.Cep, Description = "CEP" },
                                new CriterioDePesquisaEntidade { ID = CriterioEntidadeEnum.Fone, Description = "Fone" },
                            };
        }



        #endregion

        #region Estruturas

        /// <summary>
        /// Estrutura da Documentação Básica do Objeto
        /// </summary>
        public struct Definition
        {
            public static readonly string TableName = "CriterioDePesquisaEntidade";
        }
        #endregion
    }
}
