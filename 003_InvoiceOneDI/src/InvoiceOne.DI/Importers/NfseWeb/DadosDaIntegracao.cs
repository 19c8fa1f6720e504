/*
 * Bundles an NFS-e integration, its entity, a receipt setting and the entity's municipality list
 * into one mutable holder, filled once by the constructor.
 */
using InvoiceOne.DI.Importers.NfseWeb.Infra;
using System.Collections.Generic;
using TaxOne.DI.Entidades;
using TaxOne.DI.Nfse.NFST;
namespace InvoiceOne.DI.Importers.NfseWeb
{
    public class DadosDaIntegracao
    {
        public DadosDaIntegracao(IntegracaoNfst integracao, Entidade entidade, ReceiptSetting configuracao, List<MunicipioEntidade> municipiosEntidade)
        {
            this.MunicipiosEntidade = new List<MunicipioEntidade>();
            this.Integracao = integracao;
            this.Entidade = entidade;
            this.Configuracao = configuracao;
            // The caller's list is stored by reference, so later changes made through either
            // reference are seen by both.
            this.MunicipiosEntidade = municipiosEntidade;
        }
        public IntegracaoNfst Integracao { get; set; }
        public Entidade Entidade { get; set; }
        public ReceiptSetting Configuracao { get; set; }
        public List<MunicipioEntidade> MunicipiosEntidade { get; set; }
    }
}
