using Nampula.UI.Helpers.Extentions;
using TaxOne.DI;
using TaxOne.DI.CartoesDeCredito;
using TaxOne.DI.Entidades;
using TaxOne.DI.General;
using TaxOne.DI.ModelosFiscais;

namespace TaxOne.UI.Configuracoes
{
    // Os cadastros do TaxOne do menu "Configuração" do add-on.

    public class frmEntidadeLista : CadastroEmGradeForm<Entidade>
    {
        public frmEntidadeLista() : base("Cadastro de Entidades",
            DBTaxOne.Instance.CreateFormatGridParam<AddressType>(Entidade.FieldsName.TipoEndereco, AddressType.FieldsName.Id, AddressType.FieldsName.Name))
        {
        }
    }

    public class frmResponsavelLista : CadastroEmGradeForm<Responsavel>
    {
        public frmResponsavelLista() : base("Cadastro de Responsável")
        {
        }
    }

    public class frmModeloNotaFiscalLista : CadastroEmGradeForm<ModeloFiscalReferencia>
    {
        public frmModeloNotaFiscalLista() : base("Cadastro de Modelo Fiscal")
        {
        }
    }

    public class CartoesCreditoForm : CadastroEmGradeForm<CartoesCredito>
    {
        public CartoesCreditoForm() : base("Cadastro de Cartões de Crédito",
            DBTaxOne.Instance.CreateFormatGridParam<Entidade>(CartoesCredito.FieldsName.EntidadeId, Entidade.FieldsName.ID, Entidade.FieldsName.RazaoSocial))
        {
        }
    }
}
