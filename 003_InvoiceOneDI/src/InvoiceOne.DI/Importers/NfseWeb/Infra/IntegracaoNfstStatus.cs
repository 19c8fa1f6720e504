/*
 * Supplies the fixed rows of the IntegracaoNfstStatus domain table, one for each listed
 * IntegracaoNfstStatusEnum value together with a description. The list is rebuilt on each
 * OnBeforeLoadValues event and assigned to InicialValues as seven new IntegracaoNfstStatus
 * instances. The same enum types StatusIdEnum in IntegracaoNfst and IntegracaoNfstHist.
 */
namespace InvoiceOne.DI.Importers.NfseWeb.Infra
{
    using System.Collections.Generic;
    using Nampula.DI;

    public class IntegracaoNfstStatus : TableAdapterDomain<IntegracaoNfstStatusEnum>
    {
        public IntegracaoNfstStatus() : base(Definition.TableName)
        {
            OnBeforeLoadValues += IntegracaoNfstStatus_OnBeforeLoadValues;
        }

        /// <summary>
        /// Each entry is a fresh IntegracaoNfstStatus whose ID is an enum member. A member added to
        /// the enum without an entry here gets no row from this list.
        /// </summary>
        private void IntegracaoNfstStatus_OnBeforeLoadValues(object sender, TableAdapterEventArgs e)
        {
            InicialValues = new List<TableAdapter>()
            {
                new IntegracaoNfstStatus() { ID = IntegracaoNfstStatusEnum.Nenhum, Description = "Não Informado"},
                new IntegracaoNfstStatus() { ID = IntegracaoNfstStatusEnum.EmProcessamento, Description = "Em Processamento"},
                new IntegracaoNfstStatus() { ID = IntegracaoNfstStatusEnum.AguardandoRetorno, Description = "Aguardando Retorno"},
                new IntegracaoNfstStatus() { ID = IntegracaoNfstStatusEnum.Processado, Description = "Processado"},
                new IntegracaoNfstStatus() { ID = IntegracaoNfstStatusEnum.Rejeitado, Description = "Rejeitado"},
                new IntegracaoNfstStatus() { ID = IntegracaoNfstStatusEnum.ErroInterno, Description = "Erro Interno"},
                new IntegracaoNfstStatus() { ID = IntegracaoNfstStatusEnum.SemMovimento, Description = "Sem Movimento"},
            };
        }

        public struct Definition
        {
            public static readonly string TableName = "IntegracaoNfstStatus";
        }
    }
}
