using InvoiceOne.DI.Processes;

namespace InvoiceOne.DI.Models
{
    // What InvoiceMapperFactory hands out: InvoiceMapper310, InvoiceMapper400 and InvoiceMapper400RTrib.
    public interface IInvoiceMapper
    {
        string GetCreatedXml(Process process, bool autorizacao = false);

        ChaveNfe GetChaveNfe(Process process, bool autorizacao = false);
    }
}
