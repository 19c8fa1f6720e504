using InvoiceOne.DI.Processes;

namespace InvoiceOne.DI.Models
{
    // O que o InvoiceMapperFactory entrega: InvoiceMapper310, InvoiceMapper400 e InvoiceMapper400RTrib.
    public interface IInvoiceMapper
    {
        string GetCreatedXml(Process process, bool autorizacao = false);

        ChaveNfe GetChaveNfe(Process process, bool autorizacao = false);
    }
}
