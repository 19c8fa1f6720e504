/*
 * Declares an empty public class with no members or behaviour.
 */
namespace InvoiceOne.DI.Processes
{
	using Nampula.DI;
	using Nampula.DI.B1.BusinessPartners;
	public class ServicoDoEnderecoDoSap
	{
	}
}
