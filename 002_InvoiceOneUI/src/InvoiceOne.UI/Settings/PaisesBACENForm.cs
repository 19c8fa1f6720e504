using TaxOne.DI.Entidades;
using TaxOne.UI;

namespace InvoiceOne.UI.Settings
{
    /// <summary>The countries with their BACEN and SISCOMEX codes (TaxOne's BacenCountry table).</summary>
    public class PaisesBACENForm : CadastroEmGradeForm<BacenCountry>
    {
        public PaisesBACENForm() : base("Cadastro de Países - BACEN")
        {
        }
    }
}
