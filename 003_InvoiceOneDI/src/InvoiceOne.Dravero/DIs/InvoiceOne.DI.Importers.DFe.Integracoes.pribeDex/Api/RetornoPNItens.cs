namespace InvoiceOne.DI.Importers.DFe.Integracoes._pribeDex.Api
{
    // One business partner in the 4Unity reply to a business-partner post.
    public class RetornoPNItens
    {
        public string integration_id { get; set; }
    }
}
