using TaxOne.DI.Entidades;
using TaxOne.UI;

namespace InvoiceOne.UI.Settings
{
    /// <summary>Os países com seus códigos BACEN e SISCOMEX (tabela BacenCountry do TaxOne).</summary>
    public class PaisesBACENForm : CadastroEmGradeForm<BacenCountry>
    {
        public PaisesBACENForm() : base("Cadastro de Países - BACEN")
        {
        }
    }
}
