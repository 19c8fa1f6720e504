namespace InvoiceOne.DI.Importers.DFe.Integracoes._pribeDex.Api
{
    // Um parceiro de negócios na resposta da 4Unity a um envio de parceiros.
    public class RetornoPNItens
    {
        public string integration_id { get; set; }
    }
}
