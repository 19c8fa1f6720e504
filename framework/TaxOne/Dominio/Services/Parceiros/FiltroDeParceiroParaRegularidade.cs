namespace TaxOne.Dominio.Services.Parceiros
{
    // Which SAP business partners to read for the regularity check.
    public class FiltroDeParceiroParaRegularidade
    {
        public string[] CardCodes { get; set; }
    }
}
