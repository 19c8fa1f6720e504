namespace TaxOne.Dominio.Services.Parceiros
{
    // Quais parceiros de negócios do SAP ler para a verificação de regularidade.
    public class FiltroDeParceiroParaRegularidade
    {
        public string[] CardCodes { get; set; }
    }
}
