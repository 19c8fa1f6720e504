/*
 * Builds the lookup of NFS-e rejection reasons as a table adapter keyed by
 * MotivoDaRejeicaoNfseEnum and tied to the table name in Definition. The constructor subscribes a
 * handler to the base class's before-load event, and that handler fills InicialValues with one row
 * per reason, each with its display text.
 */
using Nampula.DI;
using System.Collections.Generic;

namespace InvoiceOne.DI.Importers
{
    public class MotivoDaRejeicaoNfse : TableAdapterDomain<MotivoDaRejeicaoNfseEnum>
    {
        public MotivoDaRejeicaoNfse() : base(Definition.TableName)
        {
            OnBeforeLoadValues += MotivoDaRejeicaoNfse_OnBeforeLoadValues;
        }

        private void MotivoDaRejeicaoNfse_OnBeforeLoadValues(object sender, TableAdapterEventArgs e)
        {
            // The list is built anew each time the event fires. Because ID is typed as the enum, a
            // row cannot name a reason that the enum lacks.
            InicialValues = new List<TableAdapter>
            {
                new MotivoDaRejeicaoNfse { ID = MotivoDaRejeicaoNfseEnum.Nenhum, Description = "Nenhum" },
                new MotivoDaRejeicaoNfse { ID = MotivoDaRejeicaoNfseEnum.NfseEmDuplicidade, Description = "NFSe em duplicidade" },
                new MotivoDaRejeicaoNfse { ID = MotivoDaRejeicaoNfseEnum.NfseJaEmitidaPeloTomador, Description = "NFSe já emitida pelo tomador" },
                new MotivoDaRejeicaoNfse { ID = MotivoDaRejeicaoNfseEnum.NaoOcorrenciaDoFatoGerador, Description = "Não ocorrência do fato gerador" },
                new MotivoDaRejeicaoNfse { ID = MotivoDaRejeicaoNfseEnum.ErroQuantoResponsabilidadeTributaria, Description = "Erro quanto à responsabilidade tributária" },
                new MotivoDaRejeicaoNfse { ID = MotivoDaRejeicaoNfseEnum.ErroQuantoValorServicoOuDeducoesOuDataFatoGerador, Description = "Erro quanto ao valor do serviço ou deduções ou data do fato gerador" },
                new MotivoDaRejeicaoNfse { ID = MotivoDaRejeicaoNfseEnum.Outros, Description = "Outros" },
            };
        }

        public new struct Definition
        {
            /// <summary>
            /// The constructor's base call reads this value, so renaming it changes the name that
            /// every instance passes to the base class.
            /// </summary>
            public static readonly string TableName = "MotivoDaRejeicaoNfse";
        }
    }
}
