using Nampula.DI;
using System.Collections.Generic;

namespace InvoiceOne.DI.Settings
{
    public enum StatusEpecEnum
    {
        Nenhum = 0,
        PendenteDeConciliacaoEPEC = 1,
        ConciliadoEPEC = 2,
        ConciliadoEPECNenhumaRejeicao = 3
    }

    /// <summary>
    /// Classe de domínio ao qual representa a tabela: StatusEpec
    /// </summary>
    public class StatusEpec : TableAdapterDomain<StatusEpecEnum>
    {
        #region DEFINITION > 
        public struct Definition
        {
            public static readonly string TableName = "StatusEpec";
        }
        #endregion

        #region CONSTRUTORES
        /// <summary>
        /// Construtor da Classe de dominio
        /// </summary>
        public StatusEpec() : base(Definition.TableName)
        {
            OnBeforeLoadValues += StatusEpec_OnBeforeLoadValues;
        }

        private void StatusEpec_OnBeforeLoadValues(object Sender, TableAdapterEventArgs e)
        {
            InicialValues = new List<TableAdapter>
            {
                new StatusEpec {ID = StatusEpecEnum.Nenhum, Description = "Nenhum"},
                new StatusEpec {ID = StatusEpecEnum.PendenteDeConciliacaoEPEC, Description = "Pendente de Conciliação EPEC"},
                new StatusEpec {ID = StatusEpecEnum.ConciliadoEPEC, Description = "Conciliado EPEC"},
            };
        }

        /// <summary>
        /// Construtor da Classe de dominio atraves da Classe StatusEpec
        /// </summary>
        /// <param name="pStatusEpec">Classe de dominio StatusEpec</param>
        public StatusEpec(StatusEpec pStatusEpec) : this() { CopyBy(pStatusEpec); }

        #endregion
    }
}
