/*
 * Builds the service-code registration grid form, passing a grid format parameter that ties
 * CodigoServico's EntidadeId field to Entidade's ID and RazaoSocial fields.
 */
using Nampula.UI.Helpers.Extentions;
using TaxOne.DI;
using TaxOne.DI.Entidades;
using TaxOne.DI.Servicos;

namespace TaxOne.UI.Servicos
{
    public class CadastroCodigoServicoForm : CadastroEmGradeForm<CodigoServico>
    {
        public CadastroCodigoServicoForm() : base("Cadastro de Códigos de Serviço",
            DBTaxOne.Instance.CreateFormatGridParam<Entidade>(CodigoServico.FieldsName.EntidadeId, Entidade.FieldsName.ID, Entidade.FieldsName.RazaoSocial))
        {
        }
    }
}
