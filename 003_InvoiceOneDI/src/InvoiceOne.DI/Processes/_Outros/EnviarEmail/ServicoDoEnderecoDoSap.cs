namespace InvoiceOne.DI.Processes
{
	using Nampula.DI;
	using Nampula.DI.B1.BusinessPartners;
	using Nampula.DI.B1.Services.Models;
	public class ServicoDoEnderecoDoSap
	{
	}
}
